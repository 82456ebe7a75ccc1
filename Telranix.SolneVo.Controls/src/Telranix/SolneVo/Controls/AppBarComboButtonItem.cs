/*
 * Item container for AppBarComboButton. Its Label is null by default and has no change callback;
 * the button copies it into SelectionBoxItemLabel when the item is selected.
 */
using System.Windows;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
	public class AppBarComboButtonItem : ComboButtonItem, ICommandSource
	{
		public static readonly DependencyProperty LabelProperty;

		public string? Label
		{
			get
			{
				return (string?)GetValue(LabelProperty);
			}
			set
			{
				SetValue(LabelProperty, value);
			}
		}

		public AppBarComboButtonItem()
		{
		}

		static AppBarComboButtonItem()
		{
			LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(AppBarComboButtonItem), new PropertyMetadata((object?)null));
		}
	}
}
