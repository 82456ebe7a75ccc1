/*
 * A combo box for a numeric Value, shown as a percentage in an editable text box and offered as
 * preset entries. Value and the presets stay in step both ways. Choosing a preset that has a value
 * writes Value, and each Value change re-marks which presets are selected. SelectedItemUid
 * separately selects TextComboBoxItem entries by Uid and is applied again on Loaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telranix.SolneVo.Controls.Converters;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes
{
	public partial class PercentageComboBox : BaseComboBox
	{
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( double ), typeof( PercentageComboBox ), new PropertyMetadata( delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			foreach ( object item in ( (PercentageComboBox)d ).Items )
			{
				if ( item is PercentageComboBoxItem percentageComboBoxItem )
				{
					double? itemValue = percentageComboBoxItem.Value;
					double newValue = (double)e.NewValue;
					// Equality is exact. A Value of 0.5 selects a preset holding 0.5, while a
					// typed value that differs by any fraction matches none and clears every
					// preset. Presets with a null Value are never selected.
					if ( itemValue.GetValueOrDefault() == newValue && itemValue.HasValue )
					{
						percentageComboBoxItem.IsSelected = true;
					}
					else
					{
						percentageComboBoxItem.IsSelected = false;
					}
				}
			}
		} ) );

		public static readonly DependencyProperty SelectedItemUidProperty = DependencyProperty.Register( nameof( SelectedItemUid ), typeof( string ), typeof( PercentageComboBox ), new PropertyMetadata( delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			SelectItemByUid( d, e.NewValue );
		} ) );

		public double Value
		{
			get
			{
				return (double)GetValue( ValueProperty );
			}
			set
			{
				SetValue( ValueProperty, value );
			}
		}

		public string SelectedItemUid
		{
			get
			{
				return (string)GetValue( SelectedItemUidProperty );
			}
			set
			{
				SetValue( SelectedItemUidProperty, value );
			}
		}

		private static void SelectItemByUid( DependencyObject d, object newValue )
		{
			string uid = newValue as string;
			// Only TextComboBoxItem entries change. A null or empty uid deselects all of them, and
			// a uid shared by several entries selects each of them.
			foreach ( ComboBoxItem item in ( (BaseComboBox)d ).Items )
			{
				if ( item is TextComboBoxItem )
				{
					if ( string.IsNullOrEmpty( uid ) || item.Uid != uid )
					{
						item.IsSelected = false;
					}
					else
					{
						item.IsSelected = true;
					}
				}
			}
		}

		public PercentageComboBox()
		{
			InitializeComponent();
			// The callback fires only when the uid changes. Entries that exist only by load time
			// would otherwise miss a uid set earlier.
			base.Loaded += delegate
			{
				SelectItemByUid( this, SelectedItemUid );
			};
			((TextBox)FindName("_textbox")).SetBinding(TextBox.TextProperty, new Binding( "Value" )
			{
				Source = this,
				Mode = BindingMode.TwoWay,
				Converter = new DoubleToPercentConverter(),
				ConverterParameter = 1
			});
		}

		private void TextBox_KeyDown( object d, System.Windows.Input.KeyEventArgs e )
		{
			// Moving focus away makes the text box commit its text to Value through the converter,
			// because a TextBox Text binding updates its source on lost focus by default.
			if ( e.Key == System.Windows.Input.Key.Enter )
			{
				( (TextBox)d ).MoveFocus( new System.Windows.Input.TraversalRequest( System.Windows.Input.FocusNavigationDirection.Next ) );
			}
		}

		private void This_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			// Presets with a null Value leave Value unchanged. Writing Value here triggers its
			// callback, which re-marks every preset.
			if ( e.AddedItems.Count > 0 && e.AddedItems[ 0 ] is PercentageComboBoxItem percentageComboBoxItem && percentageComboBoxItem.Value.HasValue )
			{
				Value = percentageComboBoxItem.Value.Value;
			}
		}
	}
}
