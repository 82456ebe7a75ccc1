using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Item container of AssetComboBox: reports mouse-up to its combo box, which decides whether
    /// the drop-down stays open.
    /// </summary>
    public class AssetComboBoxItem : ComboBoxItem
    {
        static AssetComboBoxItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AssetComboBoxItem), new FrameworkPropertyMetadata(typeof(AssetComboBoxItem)));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // The base ComboBoxItem would tell its combo box itself (selecting and closing), so it
            // is not called; AssetComboBox handles the mouse-up.
            e.Handled = true;
            (ItemsControl.ItemsControlFromItemContainer(this) as AssetComboBox)?.NotifyComboBoxItemMouseUp(this);
        }
    }
}
