using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// <see cref="ContentControl"/> for the flyouts.
/// </summary>
public class FlyoutPresenter : ContentControl
{
    /// <summary>
    /// Identifies the <see cref="IsDefaultShadowEnabled"/> dependency property. 
    /// </summary>
    public static readonly DependencyProperty IsDefaultShadowEnabledProperty = DependencyProperty.Register(
        nameof(IsDefaultShadowEnabled), typeof(bool), typeof(FlyoutPresenter), new(true));

    /// <summary>
    /// Identifies the <see cref="Header"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
        nameof(Header), typeof(object), typeof(FlyoutPresenter), new(default(object)));

    /// <summary>
    /// Identifies the <see cref="HeaderTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
        nameof(HeaderTemplate), typeof(DataTemplate), typeof(FlyoutPresenter), new(default(DataTemplate)));

    /// <summary>
    /// Identifies the <see cref="Footer"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterProperty = DependencyProperty.Register(
        nameof(Footer), typeof(object), typeof(FlyoutPresenter), new(default(object)));

    /// <summary>
    /// Identifies the <see cref="FooterTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register(
        nameof(FooterTemplate), typeof(DataTemplate), typeof(FlyoutPresenter), new(default(DataTemplate)));

    static FlyoutPresenter()
    {
        // The default style key makes the theme look up a style keyed by FlyoutPresenter instead
        // of the ContentControl style.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(FlyoutPresenter), new FrameworkPropertyMetadata(typeof(FlyoutPresenter)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FlyoutPresenter"/> class.
    /// </summary>
    public FlyoutPresenter()
    {
    }

    /// <summary>
    /// Gets or sets a value indicating whether the default shadow effect is enabled. 
    /// </summary>
    public bool IsDefaultShadowEnabled
    {
        // This defaults to true, so the shadow is on unless it is turned off explicitly.
        get => (bool)GetValue(IsDefaultShadowEnabledProperty);
        set => SetValue(IsDefaultShadowEnabledProperty, value);
    }

    /// <summary>
    /// Gets or sets the header content.
    /// </summary>
    public object? Header
    {
        // Header and Footer with their templates have the same names and types as on FlyoutBase,
        // so a template can bind them straight across. Null means no content.
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    /// <summary>
    /// Gets or sets the header template.
    /// </summary>
    public DataTemplate? HeaderTemplate
    {
        // When this is null, Header is shown through the usual content template lookup.
        get => (DataTemplate?)GetValue(HeaderTemplateProperty);
        set => SetValue(HeaderTemplateProperty, value);
    }

    /// <summary>
    /// Gets or sets the footer content.
    /// </summary>
    public object? Footer
    {
        // This stays null unless it is set, so a template can hide the footer area when nothing is
        // set.
        get => GetValue(FooterProperty);
        set => SetValue(FooterProperty, value);
    }

    /// <summary>
    /// Gets or sets the footer template.
    /// </summary>
    public DataTemplate? FooterTemplate
    {
        get => (DataTemplate?)GetValue(FooterTemplateProperty);
        set => SetValue(FooterTemplateProperty, value);
    }
}
