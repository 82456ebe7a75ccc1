/*
 * Declares dependency properties on a Button subclass for an optional icon, the icon's normal and
 * disabled brushes, its width, hover and pressed background brushes, and a caption. The
 * code-behind only stores and returns these values, and the constructor loads the component's
 * markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons.Filmstrip;

/// <summary>
/// Interaction logic for IconTextButton.xaml
/// </summary>
public partial class IconTextButton : Button
{
    /// <summary>
    /// The default is null because no metadata is registered, so a new button starts with no icon
    /// selected.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(CommonSvgIconType?), typeof(IconTextButton));
    /// <summary>
    /// The default brushes come from the shared, frozen Brushes set, so every instance uses the
    /// same brush object until a caller assigns another.
    /// </summary>
    public static readonly DependencyProperty IconColorProperty = DependencyProperty.Register(nameof(IconColor), typeof(Brush), typeof(IconTextButton), new PropertyMetadata(Brushes.Black));
    public static readonly DependencyProperty IconDisabledColorProperty = DependencyProperty.Register(nameof(IconDisabledColor), typeof(Brush), typeof(IconTextButton), new PropertyMetadata(Brushes.Gray));
    /// <summary>
    /// The default must be the double 20.0, not the int 20, because WPF rejects a default whose
    /// type differs from the registered property type.
    /// </summary>
    public static readonly DependencyProperty IconWidthProperty = DependencyProperty.Register(nameof(IconWidth), typeof(double), typeof(IconTextButton), new PropertyMetadata(20.0));

    public static readonly DependencyProperty HoverBackgroundProperty = DependencyProperty.Register(nameof(HoverBackground), typeof(Brush), typeof(IconTextButton), new PropertyMetadata(Brushes.LightGray));
    public static readonly DependencyProperty PressedBackgroundProperty = DependencyProperty.Register(nameof(PressedBackground), typeof(Brush), typeof(IconTextButton), new PropertyMetadata(Brushes.DarkGray));
    /// <summary>
    /// Text has no metadata, so it is null until set.
    /// </summary>
    public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(IconTextButton));

    public IconTextButton()
    {
        InitializeComponent();
    }

    public CommonSvgIconType? Icon
    {
        get => (CommonSvgIconType?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public Brush IconColor
    {
        get => (Brush)GetValue(IconColorProperty);
        set => SetValue(IconColorProperty, value);
    }
    public Brush IconDisabledColor
    {
        get => (Brush)GetValue(IconDisabledColorProperty);
        set => SetValue(IconDisabledColorProperty, value);
    }
    public double IconWidth
    {
        get => (double)GetValue(IconWidthProperty);
        set => SetValue(IconWidthProperty, value);
    }

    public Brush HoverBackground
    {
        get => (Brush)GetValue(HoverBackgroundProperty);
        set => SetValue(HoverBackgroundProperty, value);
    }
    public Brush PressedBackground
    {
        get => (Brush)GetValue(PressedBackgroundProperty);
        set => SetValue(PressedBackgroundProperty, value);
    }

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }
}
