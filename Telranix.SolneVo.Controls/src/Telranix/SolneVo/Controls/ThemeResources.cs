/*
 * Builds one application-wide resource dictionary by merging per-control theme XAML files. The
 * constructor records the requested theme and registers itself in the static Current, throwing if
 * an instance already exists. It then puts two theme-specific dictionaries at the front of
 * MergedDictionaries and appends the theme-neutral per-control dictionaries after them. Changing
 * RequestedTheme swaps only those first two entries, so they must stay at indices 0 and 1. A
 * ContextMenu Loaded handler makes the menu's first visual child nearly transparent and turns on
 * blur for the menu's native window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using App.Metadata;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
	// ReSharper disable once ArrangeTypeModifiers
	/// <summary>
	/// Provides theme resources for WinUI controls.
	/// </summary>
	public class ThemeResources : ResourceDictionary
	{
		private static ResourceDictionary _themeResourcesDark;
		private static ResourceDictionary _themeResourcesLight;
		private static ResourceDictionary _commonResourcesDark;
		private static ResourceDictionary _commonResourcesLight;
		private static ResourceDictionary _commonResourcesClassic;
		/// <summary>
		/// Selects which pair of dictionaries fills the first two merged slots; it is set by the
		/// constructor and by RequestedTheme.
		/// </summary>
		private ApplicationTheme _requestedTheme;
		/// <summary>
		/// Keeps track of the instance of <see cref="ThemeResources"/> that is loaded into the App.XAML
		/// resources.
		/// </summary>
		public static ThemeResources Current;

		/// <summary>
		/// Puts the common dictionary at index 0 and the TextBox dictionary at index 1, so they sit
		/// ahead of every appended dictionary. Any theme other than Dark, including Light, selects
		/// the light files. WPF searches later merged dictionaries first, so a key also defined in
		/// an appended dictionary takes precedence over these.
		/// </summary>
		private void LoadCommonResources()
		{
			if (_requestedTheme == ApplicationTheme.Dark)
			{
				MergedDictionaries.Insert(0, CreateResourceDictionary("Themes/Common_themeresources_dark.xaml"));
				MergedDictionaries.Insert(1, CreateResourceDictionary("TextBox/TextBox_themeresources_dark.xaml"));
			}
			else
			{
				MergedDictionaries.Insert(0, CreateResourceDictionary("Themes/Common_themeresources_light.xaml"));
				MergedDictionaries.Insert(1, CreateResourceDictionary("TextBox/TextBox_themeresources_light.xaml"));
			}
		}

		/// <summary>
		/// Removes index 0 twice, which relies on the pair added by LoadCommonResources still
		/// sitting at indices 0 and 1. Each removal is guarded, so an empty or one-entry collection
		/// does not throw.
		/// </summary>
		private void RemoveCommonResources()
		{
			if (MergedDictionaries.Count > 0)
				MergedDictionaries.RemoveAt(0);

			if (MergedDictionaries.Count > 0)
				MergedDictionaries.RemoveAt(0);
		}

		// ReSharper disable once UnusedMember.Global
		/// <summary>
		/// Instantiates a new instance of the <see cref="ThemeResources"/> class with the specified theme.
		/// </summary>
		/// <param name="theme">
		/// An ApplicationTheme enumeration value that indicates the theme to use.
		/// </param>
		public ThemeResources(ApplicationTheme? theme)
		{
			// Reading Value on a null theme throws InvalidOperationException before the
			// single-instance check is reached.
			_requestedTheme = theme.Value;

			// Current is assigned only here and never cleared, so a second construction throws,
			// including one through either derived class.
			if (Current != null)
			{
				throw new InvalidOperationException("Can only create one instance of ThemeResources.");
			}
			Current = this;

			// This must run before the appends below so that the theme-specific pair lands at
			// indices 0 and 1.
			LoadCommonResources();

			// Implicit Styles
			MergedDictionaries.Add(CreateResourceDictionary("AutoSuggestBox/AutoSuggestBox_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Button/Button_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("RepeatButton/RepeatButton_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ToggleButton/ToggleButton_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ToolTip/ToolTip_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("CheckBox/CheckBox_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Slider/Slider_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ToggleSwitch/ToggleSwitch_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("DropDownButton/DropDownButton_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("HyperlinkButton/HyperlinkButton_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Hyperlink/Hyperlink_themeresources.xaml"));
			// This theme-neutral TextBox dictionary is appended after its theme-specific
			// counterpart at index 1, so lookups reach its keys first.
			MergedDictionaries.Add(CreateResourceDictionary("TextBox/TextBox_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("NavigationView/NavigationView_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("TeachingTip/TeachingTip_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("InfoBadge/InfoBadge_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("InfoBar/InfoBar_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ProgressBar/ProgressBar_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ProgressRing/ProgressRing_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("RadioButton/RadioButton_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("RadioButtons/RadioButtons_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("PersonPicture/PersonPicture_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Expander/Expander_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("SplitView/SplitView_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Pivot/Pivot_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("PipsPager/PipsPager_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ScrollBar/ScrollBar_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ScrollViewer/Carousel_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("RatingControl/RatingControl_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("NumberBox/NumberBox_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ContentDialog/ContentDialog_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ComboBox/ComboBox_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("AppBar/AppBarButton_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("AppBar/AppBarToggleButton_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("AppBar/AppBarSeparator_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("AppBar/CommandBar_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("FlyoutCommandBar/FlyoutCommandBar_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Breadcrump/Breadcrump_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ColorPicker/ColorPicker_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Menu/Menu_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Flyout/Flyout_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("FlipView/FlipView_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("Form/Form_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ListView/ListViewItem_themeresources.xaml"));
			MergedDictionaries.Add(CreateResourceDictionary("ListView/GroupItem_themeresources.xaml"));

			MergedDictionaries.Add(CreateResourceDictionary("TreeView/TreeView_themeresources.xaml"));
			// This is the last dictionary appended; lookups search it before all the earlier ones.
			MergedDictionaries.Add(CreateResourceDictionary("WindowTitleBar/WindowTitleBar_themeresources.xaml"));

		}

		/// <summary>
		/// Gets or sets the desired ApplicationTheme.
		/// </summary>
		/// <returns>
		/// An ApplicationTheme enumeration value that indicates the desired theme to use.
		/// </returns>
		public ApplicationTheme RequestedTheme
		{
			get => _requestedTheme;
			set
			{
				// The equality check skips any reload when the theme is unchanged. For example,
				// switching from Dark to Light removes the dark common and TextBox dictionaries at
				// indices 0 and 1, then inserts the light pair into the same slots.
				if (_requestedTheme != value)
				{
					_requestedTheme = value;

					// Removal must come before loading. If the new pair were inserted first, the
					// two RemoveAt(0) calls would delete it and leave the old pair in place.
					RemoveCommonResources();
					LoadCommonResources();	
				}
			}
		}
		
		/// <summary>
		/// The cast throws InvalidCastException for any sender that is not a ContextMenu, so this
		/// handler only fits a ContextMenu's Loaded event.
		/// </summary>
		private void ResourceDictionary_OnLoaded(object sender, RoutedEventArgs e)
		{
			// We need to hide some elements that would otherwise prevent the blurring of the application
			var menu = (ContextMenu)sender;
			// Only the first visual child is examined, tried as Control, then Panel, then Border.
			// The first match gets a brush with alpha 1 out of 255, which is almost invisible but
			// is still a non-null background.
			if (VisualTreeHelper.GetChildrenCount(menu) > 0)
			{
				// This is clearly hacky. We should try to find a better way to do this.
				if (VisualTreeHelper.GetChild(menu, 0) is Control contentChild)
				{
					contentChild.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
				}
				else if (VisualTreeHelper.GetChild(menu, 0) is Panel panel)
				{
					panel.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
				}
				else if (VisualTreeHelper.GetChild(menu, 0) is System.Windows.Controls.Border border)
				{
					border.Background = new SolidColorBrush(Color.FromArgb(1, 0, 0, 0));
					// A Border match also loses its rounded corners.
					border.CornerRadius = new CornerRadius(0.0);
				}
			}

			// The blur is applied to the native window hosting the menu, reached through the
			// handle of its HwndSource.
			var source = HwndSource.FromVisual(menu);
			var handle = ((HwndSource)source).Handle;
			AcrylicHelper.EnableBlur(new HandleRef(null, handle));
		}

		private static ResourceDictionary CreateResourceDictionary(string path)
		{
			// Each call creates a new dictionary; assigning Source a pack URI built from the
			// relative path makes WPF load that XAML immediately.
			return new ResourceDictionary { Source = PackUriBuilder.Create(path) };
		}
	}
}
