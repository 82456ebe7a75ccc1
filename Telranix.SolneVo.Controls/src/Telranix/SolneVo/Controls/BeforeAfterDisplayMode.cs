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
	Before,
	/// <summary>
	/// The same modes under the names the modules and views use.
	/// </summary>
	None = After,
	Off = After,
	OnlyAfter = After,
	BeforeOnly = Before,
	LeftRight = BeforeAfterLeftRight,
	SideBySide = BeforeAfterLeftRight,
	Dual = BeforeAfterLeftRight,
	Horizontal = BeforeAfterLeftRight,
	LeftRightSplit = BeforeAfterLeftRightSplit,
	Splitter = BeforeAfterLeftRightSplit,
	TopBottom = BeforeAfterTopBottom,
	Vertical = BeforeAfterTopBottom,
	TopBottomSplit = BeforeAfterTopBottomSplit
}
