/*
 * An entry for IconComboBox that only holds dependency-property values, with no callbacks or logic
 * of its own. When the entry is selected, the host reads Icon, IconRotation and
 * IconContainerPadding. The host's code-behind does not read Text, Command or CommandParameter.
 * Command and CommandParameter satisfy ICommandable.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes
{
	public partial class IconComboBoxItem : ComboBoxItem, ICommandable
	{
		/// <summary>
		/// Null by default. A null icon is passed to the host unchanged, and the host's icon
		/// binding receives null.
		/// </summary>
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register( nameof( Icon ), typeof( CommonSvgIconType? ), typeof( IconComboBoxItem ) );

		/// <summary>
		/// Ends up as RotateTransform.Angle on the host, so it is in degrees. The default is 0.
		/// </summary>
		public static readonly DependencyProperty IconRotationProperty = DependencyProperty.Register( "IconRotation", typeof( double ), typeof( IconComboBoxItem ) );

		/// <summary>
		/// Despite its name, the host applies this as the Margin of its selected-item icon, not as
		/// padding. The default is a zero Thickness.
		/// </summary>
		public static readonly DependencyProperty IconContainerPaddingProperty = DependencyProperty.Register( nameof( IconContainerPadding ), typeof( Thickness ), typeof( IconComboBoxItem ) );

		public static readonly DependencyProperty TextProperty = DependencyProperty.Register( nameof( Text ), typeof( string ), typeof( IconComboBoxItem ) );

		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register( nameof( Command ), typeof( ICommand ), typeof( IconComboBoxItem ) );

		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register( nameof( CommandParameter ), typeof( object ), typeof( IconComboBoxItem ) );

		public CommonSvgIconType? Icon
		{
			get
			{
				return (CommonSvgIconType?)GetValue( IconProperty );
			}
			set
			{
				SetValue( IconProperty, value );
			}
		}

		public double IconRotation
		{
			get
			{
				return (double)GetValue( IconRotationProperty );
			}
			set
			{
				SetValue( IconRotationProperty, value );
			}
		}

		public Thickness IconContainerPadding
		{
			get
			{
				return (Thickness)GetValue( IconContainerPaddingProperty );
			}
			set
			{
				SetValue( IconContainerPaddingProperty, value );
			}
		}

		public string Text
		{
			get
			{
				return (string)GetValue( TextProperty );
			}
			set
			{
				SetValue( TextProperty, value );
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

		public IconComboBoxItem()
		{
			InitializeComponent();
		}
	}
}
