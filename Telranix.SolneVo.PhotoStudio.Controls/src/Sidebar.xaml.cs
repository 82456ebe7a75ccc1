/*
 * A sidebar border whose dependency properties carry the items, the selected item, a command for
 * showing feature views, and filmstrip visibility and command values for its XAML to bind. As each
 * SidebarButton loads, it takes the shared command and checks itself if it matches the selected
 * item. The matching button also runs the command at that point.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Controls.Buttons;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Border = System.Windows.Controls.Border;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
	public partial class Sidebar : Border
	{
		/// <summary>
		/// The default is a shared empty sequence, so ItemsSource reads as empty rather than null
		/// until it is set.
		/// </summary>
		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(Sidebar), new PropertyMetadata(Enumerable.Empty<object>()));

		public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem", typeof(object), typeof(Sidebar));

		public static readonly DependencyProperty DisplayFeatureViewsCommandProperty = DependencyProperty.Register("DisplayFeatureViewsCommand", typeof(ICommand), typeof(Sidebar));

		public static readonly DependencyProperty FilmstripExpandProperty = DependencyProperty.Register("FilmstripExpand", typeof(Visibility), typeof(Sidebar));

		public static readonly DependencyProperty FilmstripExpandedProperty = DependencyProperty.Register("FilmstripExpanded", typeof(Visibility), typeof(Sidebar));

		public static readonly DependencyProperty FilmstripExpandCommandProperty = DependencyProperty.Register("FilmstripExpandCommand", typeof(ICommand), typeof(Sidebar));

		public IEnumerable ItemsSource
		{
			get
			{
				return (IEnumerable)GetValue(ItemsSourceProperty);
			}
			set
			{
				SetValue(ItemsSourceProperty, value);
			}
		}

		/// <summary>
		/// Typed dynamic so the loaded handler can read Name from any object at runtime. A non-null
		/// value without a Name member makes that read throw a runtime binder exception.
		/// </summary>
		public dynamic SelectedItem
		{
			get
			{
				return GetValue(SelectedItemProperty);
			}
			set
			{
				SetValue(SelectedItemProperty, value);
			}
		}

		public ICommand DisplayFeatureViewsCommand
		{
			get
			{
				return (ICommand)GetValue(DisplayFeatureViewsCommandProperty);
			}
			set
			{
				SetValue(DisplayFeatureViewsCommandProperty, value);
			}
		}

		public Visibility FilmstripExpand
		{
			get
			{
				return (Visibility)GetValue(FilmstripExpandProperty);
			}
			set
			{
				SetValue(FilmstripExpandProperty, value);
			}
		}

		public Visibility FilmstripExpanded
		{
			get
			{
				return (Visibility)GetValue(FilmstripExpandedProperty);
			}
			set
			{
				SetValue(FilmstripExpandedProperty, value);
			}
		}

		public ICommand FilmstripExpandCommand
		{
			get
			{
				return (ICommand)GetValue(FilmstripExpandCommandProperty);
			}
			set
			{
				SetValue(FilmstripExpandCommandProperty, value);
			}
		}

		public Sidebar()
		{
			InitializeComponent();
		}

		private void SidebarButton_Loaded(object sender, RoutedEventArgs e)
		{
			SidebarButton sidebarButton = (SidebarButton)sender;
			sidebarButton.Command = DisplayFeatureViewsCommand;
			// A button matches when the selected item's Name equals the button's Text. The
			// null-conditional stops a missing selection from throwing, leaving null on the left.
			dynamic isSelected = SelectedItem?.Name == sidebarButton.Text;
			sidebarButton.IsChecked = isSelected;
			// The command runs only for the matching button, and only if it is set and CanExecute
			// accepts the button's CommandParameter. This runs on every Loaded event, so a
			// selected button that loads again runs the command again.
			if (isSelected && sidebarButton.Command != null && sidebarButton.Command.CanExecute(sidebarButton.CommandParameter))
			{
				sidebarButton.Command.Execute(sidebarButton.CommandParameter);
			}
		}
	}
}
