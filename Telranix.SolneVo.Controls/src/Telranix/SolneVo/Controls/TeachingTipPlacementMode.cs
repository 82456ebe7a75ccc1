/*
 * Fourteen distinct placements, numbered 0 to 13, plus eight aliases that reuse the corner values.
 */
namespace Telranix.SolneVo.Controls;

public enum TeachingTipPlacementMode {
    Auto,
    Top,
    Bottom,
    Left,
    Right,
    TopRight,
    TopLeft,
    BottomRight,
    BottomLeft,
    LeftTop,
    LeftBottom,
    RightTop,
    RightBottom,
    Center,

    /// <summary>
    /// The aliases share values: TopEdgeAlignedLeft equals TopRight, which is 5. Converting a
    /// shared value to a string may give either name.
    /// </summary>
    TopEdgeAlignedLeft = TopRight,
    TopEdgeAlignedRight = TopLeft,
    BottomEdgeAlignedLeft = BottomRight,
    BottomEdgeAlignedRight = BottomLeft,
    LeftEdgeAlignedTop = LeftTop,
    LeftEdgeAlignedBottom = LeftBottom,
    RightEdgeAlignedTop = RightTop,
    RightEdgeAlignedBottom = RightBottom 
}
