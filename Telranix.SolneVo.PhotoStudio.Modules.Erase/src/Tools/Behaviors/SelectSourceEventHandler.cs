namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Tools.Behaviors;

/// <summary>
/// Raised by the clone stamp behavior when its source-picking mode turns on or off.
/// </summary>
public delegate void SelectSourceEventHandler(object sender, SelectSourceEventArgs e);
