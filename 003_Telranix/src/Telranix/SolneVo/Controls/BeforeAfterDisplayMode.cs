namespace Telranix.SolneVo.Controls;

/// <summary>
/// After is the zero value, so an unset display mode shows only the after image; Before is last.
/// </summary>
public enum BeforeAfterDisplayMode
{
	After,
	BeforeAfterLeftRight,
	BeforeAfterLeftRightSplit,
	BeforeAfterTopBottom,
	BeforeAfterTopBottomSplit,
	Before
}
