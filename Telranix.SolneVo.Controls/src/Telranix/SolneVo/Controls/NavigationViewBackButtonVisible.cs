/*
 * Back button visibility: Collapsed is 0, Visible is 1 and Auto is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NavigationViewBackButtonVisible
    {
        Collapsed = 0,
        Visible = 1,
        Auto = 2
    }
}
