/*
 * Four display modes, from Overlay at 0 to CompactInline at 3.
 */
namespace Telranix.SolneVo.Controls
{
    public enum SplitViewDisplayMode
    {
        Overlay = 0,
        Inline = 1,
        CompactOverlay = 2,
        CompactInline = 3
    }
}
