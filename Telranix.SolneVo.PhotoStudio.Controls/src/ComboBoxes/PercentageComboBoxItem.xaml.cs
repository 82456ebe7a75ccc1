/*
 * A preset entry for PercentageComboBox. When selected, its Value is written to the host, and it
 * is compared with the host's Value to decide whether this entry is marked selected. Description
 * and HotKey are extra strings. Command and CommandParameter satisfy ICommandable. None of these
 * properties has a callback.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes
{
	public partial class PercentageComboBoxItem : ComboBoxItem, ICommandable
	{
		/// <summary>
		/// When this is null, choosing the entry leaves the host's Value untouched and never
		/// matches it, so a Value change never reselects this entry. The comparison is exact.
		/// </summary>
		public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( "Value", typeof( double? ), typeof( PercentageComboBoxItem ) );

		public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register( nameof( Description ), typeof( string ), typeof( PercentageComboBoxItem ) );

		public static readonly DependencyProperty HotKeyProperty = DependencyProperty.Register( nameof( HotKey ), typeof( string ), typeof( PercentageComboBoxItem ) );

		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register( nameof( Command ), typeof( ICommand ), typeof( PercentageComboBoxItem ) );

		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register( nameof( CommandParameter ), typeof( object ), typeof( PercentageComboBoxItem ) );

		public double? Value
		{
			get
			{
				return (double?)GetValue( ValueProperty );
			}
			set
			{
				SetValue( ValueProperty, value );
			}
		}

		public string Description
		{
			get
			{
				return (string)GetValue( DescriptionProperty );
			}
			set
			{
				SetValue( DescriptionProperty, value );
			}
		}

		public string HotKey
		{
			get
			{
				return (string)GetValue( HotKeyProperty );
			}
			set
			{
				SetValue( HotKeyProperty, value );
			}
		}

		public ICommand Command
		{
			get
			{
				return (ICommand)GetValue( CommandProperty );
			}
			set
			{
				SetValue( CommandProperty, value );
			}
		}

		public object CommandParameter
		{
			get
			{
				return GetValue( CommandParameterProperty );
			}
			set
			{
				SetValue( CommandParameterProperty, value );
			}
		}

		public PercentageComboBoxItem()
		{
			InitializeComponent();
		}
	}
}
