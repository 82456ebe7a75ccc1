using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Menu item of a radio group (RadioMenuFlyout): a click checks it; it is unchecked only when
    /// another item of the group is chosen.
    /// </summary>
    public class RadioMenuItem : MenuItem
    {
        static RadioMenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioMenuItem), new FrameworkPropertyMetadata(typeof(RadioMenuItem)));
        }

        protected override void OnClick()
        {
            // IsCheckable stays false, so the base click does not toggle the item back off.
            IsChecked = true;
            base.OnClick();
        }
    }
}
