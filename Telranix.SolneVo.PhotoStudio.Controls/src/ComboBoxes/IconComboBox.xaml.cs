/*
 * Shows the chosen entry's icon in the closed combo box. On a selection change, the first added
 * IconComboBoxItem's icon, rotation and padding are copied into this control's three dependency
 * properties. Icon and margin reach the named icon element through bindings made in the
 * constructor. Rotation is written straight onto a named RotateTransform by a property-changed
 * callback. InitializeComponent must run before the FindName lookups, because the named elements
 * come from the XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes
{
	public partial class IconComboBox : BaseComboBox
	{
		public static readonly DependencyProperty SelectedItemIconProperty = DependencyProperty.Register( nameof( SelectedItemIcon ), typeof( CommonSvgIconType? ), typeof( IconComboBox ) );

		/// <summary>
		/// The angle is pushed here rather than bound. If the transform was not found, the change
		/// is dropped, and the callback runs only when the new value differs from the old one.
		/// </summary>
		public static readonly DependencyProperty SelectedItemIconRotationProperty = DependencyProperty.Register( "SelectedItemIconRotation", typeof( double ), typeof( IconComboBox ), new PropertyMetadata( delegate( DependencyObject d, DependencyPropertyChangedEventArgs e )
		{
			RotateTransform rotateTransform = ( (IconComboBox)d )._selectedItemIconRotateTransform;
			if ( rotateTransform != null )
			{
				rotateTransform.Angle = (double)e.NewValue;
			}
		} ) );

		public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register( nameof( IconMargin ), typeof( Thickness ), typeof( IconComboBox ) );

		private readonly RotateTransform _selectedItemIconRotateTransform;

		public CommonSvgIconType? SelectedItemIcon
		{
			get
			{
				return (CommonSvgIconType?)GetValue( SelectedItemIconProperty );
			}
			set
			{
				SetValue( SelectedItemIconProperty, value );
			}
		}

		public double SelectedItemIconRotation
		{
			get
			{
				return (double)GetValue( SelectedItemIconRotationProperty );
			}
			set
			{
				SetValue( SelectedItemIconRotationProperty, value );
			}
		}

		public Thickness IconMargin
		{
			get
			{
				return (Thickness)GetValue( IconMarginProperty );
			}
			set
			{
				SetValue( IconMarginProperty, value );
			}
		}

		public IconComboBox()
		{
			InitializeComponent();
			CommonSvgIcon commonSvgIcon = (CommonSvgIcon)FindName( "_selectedItemIcon" );
			_selectedItemIconRotateTransform = (RotateTransform)FindName( "SelectedItemIconRotateTransform" );
			// The null-conditional calls leave both bindings unset when the icon element is
			// absent.
			commonSvgIcon?.SetBinding( SvgIcon<CommonSvgIconType>.IconProperty, new Binding( "SelectedItemIcon" )
			{
				Source = this
			} );
			commonSvgIcon?.SetBinding( FrameworkElement.MarginProperty, new Binding( "IconMargin" )
			{
				Source = this
			} );
		}

		private void ComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
		{
			// When nothing is added, as when the selection is cleared, the last icon, angle and
			// margin stay shown.
			if ( e.AddedItems.Count >= 1 )
			{
				IconComboBoxItem iconComboBoxItem = (IconComboBoxItem)e.AddedItems[ 0 ];
				CommonSvgIconType? icon = iconComboBoxItem.Icon;
				SelectedItemIcon = icon;
				SelectedItemIconRotation = iconComboBoxItem.IconRotation;
				IconMargin = iconComboBoxItem.IconContainerPadding;
			}
		}
	}
}
