namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

/// <summary>
/// Template type
/// </summary>
public enum TemplateType
{
    /// <summary>
    /// Collapsed
    /// </summary>
    Collapsed,

    /// <summary>
    /// Expanded
    /// </summary>
    Expanded
}
