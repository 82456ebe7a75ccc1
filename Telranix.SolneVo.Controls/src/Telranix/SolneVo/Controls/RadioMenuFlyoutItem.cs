using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Container that RadioMenuFlyout generates for items that are not RadioMenuItems themselves.
    /// </summary>
    public class RadioMenuFlyoutItem : RadioMenuItem
    {
        static RadioMenuFlyoutItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioMenuFlyoutItem), new FrameworkPropertyMetadata(typeof(RadioMenuFlyoutItem)));
        }
    }
}
