/*
 * Combo box that takes its look from an application-wide template and adds styling properties for
 * that template to bind to. When a selection adds an item that carries a command, that command
 * runs with the item's parameter, so the list can act as a menu of actions. Mouse handlers keep a
 * pressed flag current for the template's visual states. Once the template is applied, the popup
 * is shifted down each time it opens, based on the height of its item host.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.ComboBoxes;

public class BaseComboBox : ComboBox
{
    /// <summary>
    /// Stored as object with no default metadata, so it reads null until set. Nothing in this class
    /// reads it.
    /// </summary>
    public static readonly DependencyProperty SelectedItemRepresentationProperty = DependencyProperty.Register(
        nameof(SelectedItemRepresentation), typeof(object), typeof(BaseComboBox));

    public static readonly DependencyProperty IsSelectedItemRepresentationInteractionEnabledProperty =
        DependencyProperty.Register(nameof(IsSelectedItemRepresentationInteractionEnabled), typeof(bool), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconProperty = DependencyProperty.Register(
        nameof(DropdownIcon), typeof(CommonSvgIconType?), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconColorProperty = DependencyProperty.Register(
        nameof(DropdownIconColor), typeof(Brush), typeof(BaseComboBox));

    /// <summary>
    /// None of the size properties registers default metadata, so each reads 0.0 until a style or
    /// caller sets it.
    /// </summary>
    public static readonly DependencyProperty DropdownIconWidthProperty = DependencyProperty.Register(
        nameof(DropdownIconWidth), typeof(double), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconHeightProperty = DependencyProperty.Register(
        nameof(DropdownIconHeight), typeof(double), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconContainerWidthProperty = DependencyProperty.Register(
        nameof(DropdownIconContainerWidth), typeof(double), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconContainerHeightProperty = DependencyProperty.Register(
        nameof(DropdownIconContainerHeight), typeof(double), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconContainerCornerRadiusProperty = DependencyProperty.Register(
        nameof(DropdownIconContainerCornerRadius), typeof(CornerRadius), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconContainerHoverBackgroundProperty = DependencyProperty.Register(
        nameof(DropdownIconContainerHoverBackground), typeof(Brush), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconContainerPressedBackgroundProperty = DependencyProperty.Register(
        nameof(DropdownIconContainerPressedBackground), typeof(Brush), typeof(BaseComboBox));

    public static readonly DependencyProperty DropdownIconDisabledColorProperty = DependencyProperty.Register(
        nameof(DropdownIconDisabledColor), typeof(Brush), typeof(BaseComboBox));

    /// <summary>
    /// With no default metadata this reads Visibility.Visible, the enum's zero value, until set.
    /// </summary>
    public static readonly DependencyProperty UnderlineVisibilityProperty = DependencyProperty.Register(
        nameof(UnderlineVisibility), typeof(Visibility), typeof(BaseComboBox));

    public static readonly DependencyProperty IsPressedProperty = DependencyProperty.Register(
        nameof(IsPressed), typeof(bool), typeof(BaseComboBox));

    public BaseComboBox()
    {
        // Read once at construction, so the resource named BaseComboBoxTemplate must already be in
        // the application's resources when an instance is created.
        Template = (ControlTemplate)Application.Current.Resources["BaseComboBoxTemplate"];

        // Execute the command of the selected item
        SelectionChanged += (d, e) =>
        {
            // Only the first added item is used. Clearing the selection gives an empty AddedItems,
            // and nothing runs.
            if (e.AddedItems.Count < 1) return;

            // Items that do not implement ICommandable, plain strings for example, are ignored,
            // and so is an ICommandable whose Command is null.
            ICommandable item = e.AddedItems[0] as ICommandable;
            if (item is null) return;

            ICommand command = item.Command;
            object param = item.CommandParameter;

            // ComboBox raises SelectionChanged only when the selection changes, so choosing the
            // item that is already selected does not run its command again.
            command?.Execute(param);
        };

        // Preview events tunnel, so the flag is set even when an element inside the template
        // handles the click itself.
        PreviewMouseLeftButtonDown += (d, e) => IsPressed = true;
        PreviewMouseLeftButtonUp += (d, e) => IsPressed = false;
        // Leaving also clears the flag, so dragging out before releasing does not keep the pressed
        // look.
        MouseLeave += (d, e) => IsPressed = false;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Magic expression to center the popup item
        var popup = (Popup)Template.FindName("Popup", this);
        // Subscribed once per template application. The offset is worked out again on every
        // opening, so it follows the item host's current height.
        popup.Opened += (sender, d) =>
        {
            // ItemsHost is found through the popup. Reading its size in Opened uses the height
            // laid out for the open popup.
            var listContainer = (FrameworkElement)popup.FindName("ItemsHost");
            var containerHeight = listContainer.ActualHeight;
            // Example: an item host 200 high in a combo box 30 high gives 100 + 15 + 14 = 129
            // units of vertical offset.
            popup.VerticalOffset = (containerHeight / 2) + (ActualHeight / 2) + 14;
        };
    }

    public object SelectedItemRepresentation
    {
        get => GetValue(SelectedItemRepresentationProperty);
        set => SetValue(SelectedItemRepresentationProperty, value);
    }

    public bool IsSelectedItemRepresentationInteractionEnabled
    {
        get => (bool)GetValue(IsSelectedItemRepresentationInteractionEnabledProperty);
        set => SetValue(IsSelectedItemRepresentationInteractionEnabledProperty, value);
    }

    public CommonSvgIconType? DropdownIcon
    {
        get => (CommonSvgIconType?)GetValue(DropdownIconProperty);
        set => SetValue(DropdownIconProperty, value);
    }

    public Brush DropdownIconColor
    {
        get => (Brush)GetValue(DropdownIconColorProperty);
        set => SetValue(DropdownIconColorProperty, value);
    }

    public double DropdownIconWidth
    {
        get => (double)GetValue(DropdownIconWidthProperty);
        set => SetValue(DropdownIconWidthProperty, value);
    }

    public double DropdownIconHeight
    {
        get => (double)GetValue(DropdownIconHeightProperty);
        set => SetValue(DropdownIconHeightProperty, value);
    }

    public double DropdownIconContainerWidth
    {
        get => (double)GetValue(DropdownIconContainerWidthProperty);
        set => SetValue(DropdownIconContainerWidthProperty, value);
    }

    public double DropdownIconContainerHeight
    {
        get => (double)GetValue(DropdownIconContainerHeightProperty);
        set => SetValue(DropdownIconContainerHeightProperty, value);
    }

    public CornerRadius DropdownIconContainerCornerRadius
    {
        get => (CornerRadius)GetValue(DropdownIconContainerCornerRadiusProperty);
        set => SetValue(DropdownIconContainerCornerRadiusProperty, value);
    }

    public Brush DropdownIconContainerHoverBackground
    {
        get => (Brush)GetValue(DropdownIconContainerHoverBackgroundProperty);
        set => SetValue(DropdownIconContainerHoverBackgroundProperty, value);
    }

    public Brush DropdownIconContainerPressedBackground
    {
        get => (Brush)GetValue(DropdownIconContainerPressedBackgroundProperty);
        set => SetValue(DropdownIconContainerPressedBackgroundProperty, value);
    }

    public Brush DropdownIconDisabledColor
    {
        get => (Brush)GetValue(DropdownIconDisabledColorProperty);
        set => SetValue(DropdownIconDisabledColorProperty, value);
    }

    public Visibility UnderlineVisibility
    {
        get => (Visibility)GetValue(UnderlineVisibilityProperty);
        set => SetValue(UnderlineVisibilityProperty, value);
    }

    public bool IsPressed
    {
        get => (bool)GetValue(IsPressedProperty);
        // The wrapper can only be set inside the class, by the mouse handlers above.
        private set => SetValue(IsPressedProperty, value);
    }
}
