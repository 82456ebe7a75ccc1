namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

/// <summary>
/// Compare mode
/// </summary>
public enum BeforeAfterMode
{
    /// <summary>
    /// After
    /// </summary>
    After,

    /// <summary>
    /// Before
    /// </summary>
    Before,

    /// <summary>
    /// BeforeAfter (split vertically)
    /// </summary>
    BeforeAfterLeftRight,

    /// <summary>
    /// BeforeAfter (split vertically)
    /// </summary>
    BeforeAfterLeftRightSplit,

    /// <summary>
    /// BeforeAfter (split horizontally)
    /// </summary>
    BeforeAfterTopBottom,

    /// <summary>
    /// BeforeAfter (split horizontally)
    /// </summary>
    BeforeAfterTopBottomSplit,

    /// <summary>
    /// None (no comparison; cycling leaves it unchanged)
    /// </summary>
    None
}
