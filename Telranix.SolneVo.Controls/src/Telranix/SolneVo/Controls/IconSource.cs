using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// A base class for IconElement Source objects.
/// </summary>
[System.ComponentModel.TypeConverter(typeof(IconSourceConverter))]
public abstract class IconSource : DependencyObject
{
    /// <summary>
    /// Identifies the <see cref="Foreground"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty ForegroundProperty =
        DependencyProperty.Register(
            nameof(Foreground),
            typeof(Brush),
            typeof(IconSource),
            new PropertyMetadata(null));

    /// <summary>
    /// Creates the IconElement from the icon source.
    /// </summary>
    /// <returns>An IconElement.</returns>
    public abstract IconElement CreateIconElement();

    /// <summary>
    /// Gets or sets the brush used to paint the icon glyph.
    /// </summary>
    public Brush Foreground
    {
        // Null by default; an unset brush is passed on as null to created elements.
        get => (Brush)GetValue(ForegroundProperty);
        set => SetValue(ForegroundProperty, value);
    }
}
