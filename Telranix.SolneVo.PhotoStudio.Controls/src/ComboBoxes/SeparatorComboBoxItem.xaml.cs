/*
 * A combo box item whose Border is set to the item's rendered width once the Border loads.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes
{
	public partial class SeparatorComboBoxItem : ComboBoxItem
	{
		public SeparatorComboBoxItem()
		{
			InitializeComponent();
		}

		private void Border_Loaded( object d, RoutedEventArgs e )
		{
			( (Border)d ).Width = base.ActualWidth;
		}
	}
}
