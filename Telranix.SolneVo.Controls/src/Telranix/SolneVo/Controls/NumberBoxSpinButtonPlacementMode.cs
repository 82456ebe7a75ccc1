/*
 * Four spin button placements, from Hidden at 0 through InlineCompact at 3.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NumberBoxSpinButtonPlacementMode
    {
        Hidden = 0,
        Compact = 1,
        Inline = 2,
        InlineCompact = 3
    }
}
