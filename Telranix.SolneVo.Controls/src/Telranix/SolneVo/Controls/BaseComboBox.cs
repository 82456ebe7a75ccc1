/*
 * Defines a ComboBox subclass that adds styling dependency properties for a dropdown icon, an
 * underline and a selected-item representation, and registers its own default style key. When the
 * template is applied, it hooks the template part named "Popup" and the control's SelectionChanged
 * event. Picking an item runs the item's own Command, if it has one. Opening the popup places it
 * vertically from the heights of the items host and of the control.
 */
namespace Telranix.SolneVo.Controls
{
    using System;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using Telranix.SolneVo.Controls.Icon;
    using Microsoft.Xaml.Behaviors;

	/// <summary>
	/// The fields in the template must be found under the names used here, "Popup" and "ItemsHost".
	/// Otherwise the popup placement is skipped or fails.
	/// </summary>
	public class BaseComboBox : ComboBox
	{
        public static readonly DependencyProperty DropdownIconColorProperty;
        public static readonly DependencyProperty DropdownIconContainerHeightProperty;
        public static readonly DependencyProperty DropdownIconContainerWidthProperty;
        public static readonly DependencyProperty DropdownIconHeightProperty;
        public static readonly DependencyProperty DropdownIconProperty;
        public static readonly DependencyProperty DropdownIconWidthProperty;
        public static readonly DependencyProperty IsExpandableProperty;
        public static readonly DependencyProperty IsSelectedItemRepresentationInteractionEnabledProperty;
        public static readonly DependencyProperty SelectedItemRepresentationProperty;
        public static readonly DependencyProperty UnderlineVisibilityProperty;
        /// <summary>
        /// Holds the popup currently hooked by OnApplyTemplate so its Opened handler can be removed
        /// when the template is applied again.
        /// </summary>
        private Popup popup;

        /// <summary>
        /// Only IsExpandable gets an explicit default (true). The others fall back to their type
        /// defaults: 0.0, null, false, and Visibility.Visible.
        /// </summary>
        static BaseComboBox()
        {
            DropdownIconColorProperty = DependencyProperty.Register("DropdownIconColor", typeof(Brush), typeof(BaseComboBox));
            DropdownIconContainerHeightProperty = DependencyProperty.Register("DropdownIconContainerHeight", typeof(double), typeof(BaseComboBox));
            DropdownIconContainerWidthProperty = DependencyProperty.Register("DropdownIconContainerWidth", typeof(double), typeof(BaseComboBox));
            DropdownIconHeightProperty = DependencyProperty.Register("DropdownIconHeight", typeof(double), typeof(BaseComboBox));
            DropdownIconProperty = DependencyProperty.Register("DropdownIcon", typeof(SvgIconType?), typeof(BaseComboBox));
            DropdownIconWidthProperty = DependencyProperty.Register("DropdownIconWidth", typeof(double), typeof(BaseComboBox));
            IsExpandableProperty = DependencyProperty.RegisterAttached("IsExpandable", typeof(bool), typeof(BaseComboBox), new PropertyMetadata(true));
            IsSelectedItemRepresentationInteractionEnabledProperty = DependencyProperty.Register("IsSelectedItemRepresentationInteractionEnabled", typeof(bool), typeof(BaseComboBox));
            SelectedItemRepresentationProperty = DependencyProperty.Register("SelectedItemRepresentation", typeof(object), typeof(BaseComboBox));
            UnderlineVisibilityProperty = DependencyProperty.Register("UnderlineVisibility", typeof(Visibility), typeof(BaseComboBox));
            // Makes WPF look up the style keyed by BaseComboBox rather than the ComboBox style, so
            // that template provides the parts this class reads.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BaseComboBox), new FrameworkPropertyMetadata(typeof(BaseComboBox)));
        }

        public SvgIconType? DropdownIcon
        {
            get => (SvgIconType?)GetValue(DropdownIconProperty);
            set => SetValue(DropdownIconProperty, value);
        }

        public Brush DropdownIconColor
        {
            get => (Brush)GetValue(DropdownIconColorProperty);
            set => SetValue(DropdownIconColorProperty, value);
        }

        public double DropdownIconContainerHeight
        {
            get => (double)GetValue(DropdownIconContainerHeightProperty);
            set => SetValue(DropdownIconContainerHeightProperty, value);
        }

        public double DropdownIconContainerWidth
        {
            get => (double)GetValue(DropdownIconContainerWidthProperty);
            set => SetValue(DropdownIconContainerWidthProperty, value);
        }

        public double DropdownIconHeight
        {
            get => (double)GetValue(DropdownIconHeightProperty);
            set => SetValue(DropdownIconHeightProperty, value);
        }

        public double DropdownIconWidth
        {
            get => (double)GetValue(DropdownIconWidthProperty);
            set => SetValue(DropdownIconWidthProperty, value);
        }

        public bool IsSelectedItemRepresentationInteractionEnabled
        {
            get => (bool)GetValue(IsSelectedItemRepresentationInteractionEnabledProperty);
            set => SetValue(IsSelectedItemRepresentationInteractionEnabledProperty, value);
        }

        public object SelectedItemRepresentation
        {
            get => GetValue(SelectedItemRepresentationProperty);
            set => SetValue(SelectedItemRepresentationProperty, value);
        }

        public Visibility UnderlineVisibility
        {
            get => (Visibility)GetValue(UnderlineVisibilityProperty);
            set => SetValue(UnderlineVisibilityProperty, value);
        }

        /// <summary>
        /// Reads the IsExpandable attached value from any DependencyObject. It returns true unless
        /// something set it.
        /// </summary>
        public static bool GetIsExpandable(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsExpandableProperty);
        }

        public static void SetIsExpandable(DependencyObject obj, bool value)
        {
            obj.SetValue(IsExpandableProperty, value);
        }

        /// <summary>
        /// Unsubscribes from the old popup and from SelectionChanged before subscribing again. This
        /// way a repeated template application neither stacks handlers nor keeps the previous popup
        /// wired. Removing a handler that was never added does nothing.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (popup != null)
            {
                popup.Opened -= PopupOpened;
            }
            SelectionChanged -= SelectedItemExecuted;
            // The "as" cast leaves popup null when the template has no Popup part. The Opened
            // hookup is then skipped.
            popup = GetTemplateChild("Popup") as Popup;
            if (popup != null)
            {
                popup.Opened += PopupOpened;
            }
            SelectionChanged += SelectedItemExecuted;
        }

		/// <summary>
		/// Uses reflection to look for a public "Command" property on the newly selected item. Only
		/// the first added item is considered. CanExecute is not consulted before Execute.
		/// </summary>
		private void SelectedItemExecuted(object sender, SelectionChangedEventArgs e)
		{
            if (e.AddedItems.Count < 1)
            {
                return;
            }

            var selectedItem = e.AddedItems[0];
            var type = selectedItem.GetType();
            var property = type.GetProperty("Command");
            // Returns when the item has no Command property or its value is not an ICommand,
            // including null.
            if (property?.GetValue(selectedItem) is not ICommand selectedAction)
            {
                return;
            }
            
            // If the item has no "CommandParameter" property, the command is executed with a null
            // parameter.
            var parameter = type.GetProperty("CommandParameter");
            selectedAction?.Execute(parameter?.GetValue(selectedItem));
        }

		/// <summary>
		/// Moves the popup down by half the items host height plus half the control height plus 14.
		/// For example, an ItemsHost 200 high and a control 30 high give 100 + 15 + 14 = 129.
		/// </summary>
		private void PopupOpened(object sender, EventArgs e)
        {
            var editableTextBlock = (Popup)sender;
            // An element named ItemsHost must be reachable through the popup's name scope.
            // ActualHeight is read after opening, so it reflects the laid-out list.
            var itemsHostHeight = ((FrameworkElement)editableTextBlock.FindName("ItemsHost")).ActualHeight;
            editableTextBlock.VerticalOffset = 0.5 * itemsHostHeight + 0.5 * ActualHeight + 14;

        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            GetIsExpandable(this);
        }
    }
}
