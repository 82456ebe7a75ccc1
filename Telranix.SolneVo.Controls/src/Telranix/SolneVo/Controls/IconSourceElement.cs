using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// A base class for XAML IconElements Source objects.
/// </summary>
public class IconSourceElement : IconElement
{
    /// <summary>
    /// Identifies the <see cref="IconSource"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IconSourceProperty =
        DependencyProperty.Register(
            nameof(IconSource),
            typeof(IconSource),
            typeof(IconSourceElement),
            new PropertyMetadata(null));

    /// <summary>
    /// Gives this element its own default style key so the theme can template it separately from
    /// IconElement.
    /// </summary>
    static IconSourceElement()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(IconSourceElement),
            new FrameworkPropertyMetadata(typeof(IconSourceElement)));
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IconSourceElement"/> class.
    /// </summary>
    public IconSourceElement()
    {
    }

    /// <summary>
    /// Gets or sets the icon source for the IconSourceElement.
    /// </summary>
    public IconSource IconSource
    {
        // The source is held as given; nothing here builds an element from it, so any display is
        // left to the applied template.
        get => (IconSource)GetValue(IconSourceProperty);
        set => SetValue(IconSourceProperty, value);
    }
}
