namespace Telranix.SolneVo.PhotoStudio.Controls.Sliders;

/// <summary>
///     Defines where the slider places its value label.
/// </summary>
public enum LabelPlacement
{
    /// <summary>
    ///     Show the label at the top right.
    /// </summary>
    TopRight,

    /// <summary>
    ///     Show the label on the right.
    /// </summary>
    Right
}
