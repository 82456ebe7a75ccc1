/*
 * Three shoulder navigation settings: WhenSelectionFollowsFocus is 0, Always is 1 and Never is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NavigationViewShoulderNavigationEnabled
    {
        WhenSelectionFollowsFocus  = 0,
        Always  =1,
        Never  = 2,
    }
}
