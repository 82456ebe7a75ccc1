namespace Telranix.SolneVo.Controls;

/// <summary>
/// Disabled is zero, so zooming is off unless it is set.
/// </summary>
public enum ZoomMode
{
    Disabled,
    Enabled,
    /// <summary>
    /// Names the module views use when they set up their zoomable artboard; zooming is on.
    /// </summary>
    FitToPreferredSize = Enabled,
    FitInScrollViewport = Enabled,
    FitToViewportSize = Enabled,
    Initial = Enabled
}
