/*
 * Whether selection follows focus: Disabled is 0 and Enabled is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NavigationViewSelectionFollowsFocus
    {
        Disabled = 0,
        Enabled = 1
    }
}
