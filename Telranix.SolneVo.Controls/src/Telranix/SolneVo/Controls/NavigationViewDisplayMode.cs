/*
 * Three display modes: Minimal is 0, Compact is 1 and Expanded is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NavigationViewDisplayMode
    {
        Minimal = 0,
        Compact = 1,
        Expanded = 2,
    }
}
