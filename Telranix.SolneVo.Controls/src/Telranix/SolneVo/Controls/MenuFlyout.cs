namespace Telranix.SolneVo.Controls;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

/// <summary>
/// Flyout with a menu-like layout.
/// </summary>
public class MenuFlyout : FlyoutBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="MenuFlyout"/> class.
    /// </summary>
    public MenuFlyout()
    {
    }

    /// <summary>
    /// Identifies the <see cref="MenuFlyoutPresenterStyle"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty MenuFlyoutPresenterStyleProperty = DependencyProperty.Register(
        nameof(MenuFlyoutPresenterStyle), typeof(Style), typeof(MenuFlyout), new(null));

    /// <summary>
    /// Gets or sets the flyout presenter style.
    /// </summary>
    public Style? MenuFlyoutPresenterStyle
    {
        get => (Style?)GetValue(MenuFlyoutPresenterStyleProperty);
        set => SetValue(MenuFlyoutPresenterStyleProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="PreferredContainerType"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty PreferredContainerTypeProperty = DependencyProperty.Register(
        nameof(PreferredContainerType), typeof(Type), typeof(MenuFlyout), new(default(object)));

    static MenuFlyout()
    {
        // The style key is set to MenuFlyout so the theme can template it separately from
        // ContextMenu.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(MenuFlyout), new FrameworkPropertyMetadata(typeof(MenuFlyout)));
    }

    /// <summary>
    /// Builds the DependencyObject of the item container.
    /// </summary>
    /// <returns>The DependencyObject of the item container.</returns>
    protected override DependencyObject GetContainerForItemOverride()
    {
        // An item container template always takes precedence over PreferredContainerType.
        if (UsesItemContainerTemplate)
        {
            return base.GetContainerForItemOverride();
        }

        // A null type means the default MenuItem container is used.
        if (PreferredContainerType is not null)
        {
            // The type needs a public parameterless constructor, or Activator throws. The cast
            // throws InvalidCastException if the created object is not a DependencyObject.
            return (DependencyObject)Activator.CreateInstance(PreferredContainerType)!;
        }

        // This is the fallback container when neither a container template nor a preferred type is
        // set.
        return new MenuItem();
    }

    /// <summary>
    /// Gets or sets the item container type.
    /// </summary>
    public Type? PreferredContainerType
    {
        // The value is read on each call to GetContainerForItemOverride, so changing it only
        // affects containers created afterwards.
        get => (Type?)GetValue(PreferredContainerTypeProperty);
        set => SetValue(PreferredContainerTypeProperty, value);
    }
}
