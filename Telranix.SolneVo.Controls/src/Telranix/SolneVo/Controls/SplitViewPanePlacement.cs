/*
 * Pane placement on one of four sides, from Left at 0 through Bottom at 3.
 */
namespace Telranix.SolneVo.Controls
{
    public enum SplitViewPanePlacement
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3
    }
}
