/*
 * A button that holds a ColoredSvgViewbox in its Icon dependency property for its XAML template to
 * display; it adds no behaviour of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

public partial class FavoriteColorButtonWithIcon : Button
{
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ColoredSvgViewbox), typeof(FavoriteColorButtonWithIcon));

    public FavoriteColorButtonWithIcon()
    {
        InitializeComponent();
    }

    public ColoredSvgViewbox Icon
    {
        get => (ColoredSvgViewbox)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }
}
