/*
 * Lists the line, page, offset, zoom, view-change and bring-into-view operations. Values follow
 * declaration order from 0, which makes NoOp the default.
 */
namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Kinds of commands queued by <see cref="ScrollView"/>.
    /// </summary>
    internal enum ScrollCommandKind
    {
        NoOp,
        LineUp,
        LineDown,
        LineLeft,
        LineRight,
        PageUp,
        PageDown,
        PageLeft,
        PageRight,
        SetHorizontalOffset,
        SetVerticalOffset,
        ZoomToFactor,
        ZoomAroundFixedPoint,
        ZoomToFit,
        ZoomToFill,
        ChangeView,
        SyncView,
        BringIntoView,
    }
}
