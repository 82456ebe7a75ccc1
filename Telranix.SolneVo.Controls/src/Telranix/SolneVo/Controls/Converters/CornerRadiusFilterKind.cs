/*
 * Eleven filter kinds: None is 0, then four sides, two single values and four corners.
 */
namespace Telranix.SolneVo.Controls.Converters;

public enum CornerRadiusFilterKind {
    None,
    Top,
    Right,
    Bottom,
    Left,
    TopLeftValue,
    BottomRightValue,
    TopLeft,
    TopRight,
    BottomRight,
    BottomLeft,
}
