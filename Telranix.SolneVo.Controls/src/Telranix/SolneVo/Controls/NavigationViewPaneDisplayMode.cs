/*
 * Five pane display modes with explicit values, where Auto is 0 and LeftMinimal is 4.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NavigationViewPaneDisplayMode
    {
        Auto = 0,
        Left = 1,
        Top = 2,
        LeftCompact = 3,
        LeftMinimal = 4,
    }
}
