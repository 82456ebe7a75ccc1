using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls
{
    public class MenuItem : System.Windows.Controls.MenuItem
    {
        //============================================================
        // Properties
        //============================================================

        #region "properties

        /// <summary>
        /// Dependency property for CornerRadius.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(MenuItem),
                new PropertyMetadata(default(CornerRadius)));

        /// <summary>
        /// Gets or sets whether the system focus visual is used when selecting the item via keyboard or by putting focus on it
        /// This is a dependency property.
        /// </summary>
        public static readonly DependencyProperty UseSystemFocusVisualsProperty =
            DependencyProperty.Register("UseSystemFocusVisuals", typeof(bool), typeof(MenuItem),
                new PropertyMetadata(false));

		/// <summary>
		/// Property for Title
		/// </summary>
		public static readonly DependencyProperty TitleProperty =
		   DependencyProperty.Register("Title",
											  typeof(string),
											  typeof(MenuItem),
											  new PropertyMetadata(null));

		/// <summary>
		/// Property for Text
		/// </summary>
		public static readonly DependencyProperty TextProperty =
		   DependencyProperty.Register("Text",
											  typeof(string),
											  typeof(MenuItem),
											  new PropertyMetadata(null));

		/// <summary>
		/// Property for IconSource
		/// </summary>
		public static readonly DependencyProperty IconSourceProperty =
		   DependencyProperty.Register("IconSource",
											  typeof(IconSource),
											  typeof(MenuItem),
											  new PropertyMetadata(null, (s, e) => ((MenuItem)s).OnIconSourceChanged((IconSource)e.OldValue, (IconSource)e.NewValue)));

		#endregion

		#region "constructors"

		static MenuItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MenuItem),
                new FrameworkPropertyMetadata(typeof(MenuItem)));
        }

        #endregion

        #region "methods"

		protected override bool IsItemItsOwnContainerOverride(object item)
		{
			return (item is MenuItem) || base.IsItemItsOwnContainerOverride(item);
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			return new MenuItem();
		}

		/// <summary>
		/// Gets or sets the corner radius for the control
		/// </summary>
		public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }

        /// <summary>Gets or sets whether the element should use the system defined focus visual</summary>
        public bool UseSystemFocusVisuals
        {
            get { return (bool)GetValue(UseSystemFocusVisualsProperty); }
            set { SetValue(UseSystemFocusVisualsProperty, value); }
        }

		/// <summary>
		/// Builds the visual tree for the menu item
		/// control when a new template is applied.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			// A Header that is already set always takes precedence. When both Text and Title are
			// set, Title wins, since its binding replaces the Text binding.
			if (Text != null && Header == null)
			{
				// Binding to this item rather than copying the value keeps the header current when
				// Text changes later.
				SetBinding(HeaderProperty, new Binding("Text") { Source = this });
			}
			if (Title != null && Header == null)
			{
				SetBinding(HeaderProperty, new Binding("Title") { Source = this });
			}
		}

		/// <summary>
		/// Gets or sets the title of the menu item
		/// </summary>
		public string Title
		{
			get { return (string)GetValue(TitleProperty); }
			set { SetValue(TitleProperty, value); }
		}


		/// <summary>
		/// Gets or sets the text of the menu item
		/// </summary>
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		/// <summary>
		/// Gets or sets the Icon Source
		/// </summary>
		public IconSource IconSource
		{
			get { return (IconSource)GetValue(IconSourceProperty); }
			set { SetValue(IconSourceProperty, value); }
		}

		/// <summary>
		/// Each change of IconSource wraps it in a new IconSourceElement, replacing any Icon that
		/// was set directly; null clears the icon.
		/// </summary>
		protected virtual void OnIconSourceChanged(IconSource oldValue, IconSource newValue)
		{
			if (newValue != null)
			{
				Icon = new IconSourceElement() { IconSource = newValue };
			}
			else
			{
				Icon = null;
			}
		}

		#endregion
	}

	/// <summary>
	/// Menu item whose submenu containers can be of a chosen type.
	/// </summary>
	public class MenuItemList : MenuItem
	{
		public static readonly DependencyProperty PlaceholderTextProperty =
			DependencyProperty.Register("PlaceholderText", typeof(string), typeof(MenuItemList), new PropertyMetadata(null));

		public static readonly DependencyProperty PreferredContainerTypeProperty =
			DependencyProperty.Register("PreferredContainerType", typeof(Type), typeof(MenuItemList), new PropertyMetadata(null));

		static MenuItemList()
		{
			DefaultStyleKeyProperty.OverrideMetadata(
			   typeof(MenuItemList),
			   new FrameworkPropertyMetadata(typeof(MenuItemList)));
		}

		public string PlaceholderText
		{
			get { return (string)GetValue(PlaceholderTextProperty); }
			set { SetValue(PlaceholderTextProperty, value); }
		}

		protected override DependencyObject GetContainerForItemOverride()
		{
			// When an item container template is in use, the base class chooses the container and
			// PreferredContainerType is ignored.
			if (UsesItemContainerTemplate)
			{
				return base.GetContainerForItemOverride();
			}
			else if (PreferredContainerType != null)
			{
				// PreferredContainerType must have a public parameterless constructor and derive
				// from DependencyObject, or container generation throws.
				return (DependencyObject)Activator.CreateInstance(PreferredContainerType);
			}
			else
			{
				return new MenuItem();
			}
		}

		public Type PreferredContainerType
		{
			get { return (Type)GetValue(PreferredContainerTypeProperty); }
			set { SetValue(PreferredContainerTypeProperty, value); }
		}
	}

    public class MenuBarItem : MenuItem
    {
        static MenuBarItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MenuBarItem),
                new FrameworkPropertyMetadata(typeof(MenuBarItem)));
        }
    }

    public class MenuFlyoutItem : MenuItem
    {
        static MenuFlyoutItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MenuFlyoutItem),
                new FrameworkPropertyMetadata(typeof(MenuFlyoutItem)));
        }
    }
}
