namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Where a flyout is placed relative to its target.
    /// </summary>
    public enum FlyoutPlacementMode
    {
        Top,
        Bottom,
        Left,
        Right,
        Full,
        TopEdgeAlignedLeft,
        TopEdgeAlignedRight,
        BottomEdgeAlignedLeft,
        BottomEdgeAlignedRight,
        LeftEdgeAlignedTop,
        LeftEdgeAlignedBottom,
        RightEdgeAlignedTop,
        RightEdgeAlignedBottom,
        Auto,
        Center,
    }
}
