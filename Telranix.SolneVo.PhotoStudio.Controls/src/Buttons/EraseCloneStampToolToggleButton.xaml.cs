/*
 * A toggle button that exposes three values for its XAML template to bind to: an optional icon
 * type, the icon margin, and an input text string. The margin defaults to 9 on every side. The
 * properties only store values; how they appear is defined by the markup that InitializeComponent
 * loads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

public partial class EraseCloneStampToolToggleButton : ToggleButton
{
    /// <summary>
    /// Nullable, so the button can have no icon at all.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(CommonSvgIconType?), typeof(EraseCloneStampToolToggleButton));
    public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register(nameof(IconMargin), typeof(Thickness), typeof(EraseCloneStampToolToggleButton), new PropertyMetadata(new Thickness(9)));
    public static readonly DependencyProperty InputTextProperty = DependencyProperty.Register(nameof(InputText), typeof(string), typeof(EraseCloneStampToolToggleButton));

    public EraseCloneStampToolToggleButton()
    {
        InitializeComponent();
    }

    public CommonSvgIconType? Icon
    {
        get => (CommonSvgIconType?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public Thickness IconMargin
    {
        get => (Thickness)GetValue(IconMarginProperty);
        set => SetValue(IconMarginProperty, value);
    }

    public string InputText
    {
        get => (string)GetValue(InputTextProperty);
        set => SetValue(InputTextProperty, value);
    }
}
