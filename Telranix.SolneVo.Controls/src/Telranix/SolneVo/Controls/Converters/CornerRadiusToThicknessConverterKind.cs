/*
 * Twelve ordinal kinds. The first four pair two sides with one side, the last eight pair one side
 * with one corner, and value 0 is FilterTopAndBottomFromLeft.
 */
namespace Telranix.SolneVo.Controls.Converters;

public enum CornerRadiusToThicknessConverterKind {
    FilterTopAndBottomFromLeft,
    FilterTopAndBottomFromRight,
    FilterLeftAndRightFromTop,
    FilterLeftAndRightFromBottom,
    FilterTopFromTopLeft,
    FilterTopFromTopRight,
    FilterRightFromTopRight,
    FilterRightFromBottomRight,
    FilterBottomFromBottomRight,
    FilterBottomFromBottomLeft,
    FilterLeftFromBottomLeft,
    FilterLeftFromTopLeft,
}
