/*
 * Provides a round toolbar button that is 40 by 40 by default and holds a ColoredSvgViewbox as its
 * icon. FindIconViewBox looks for the viewbox inside the template part PART_IconContent and binds
 * its Color to IconColor. It runs both when Icon changes and on Loaded, because the template part
 * may not exist yet when Icon is first set.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Buttons;

/// <summary>
/// Interaction logic for ToolbarRoundIconButton.xaml
/// </summary>
public partial class ToolbarRoundIconButton : Button
{
    #region Properties

    /// <summary>
    /// The change callback can fire before the template is applied; in that case the lookup finds
    /// nothing, and the Loaded handler tries again.
    /// </summary>
    public static readonly DependencyProperty IconProperty = DependencyProperty.Register(nameof(Icon), typeof(ColoredSvgViewbox), typeof(ToolbarRoundIconButton), new PropertyMetadata(OnIconPropertyChanged));
    public ColoredSvgViewbox? Icon
    {
        get => (ColoredSvgViewbox?)GetValue(IconProperty);
        set => SetValue(IconProperty, value);
    }

    public static readonly DependencyProperty IconColorProperty = DependencyProperty.Register(nameof(IconColor), typeof(Brush), typeof(ToolbarRoundIconButton));
    public Brush? IconColor
    {
        get => (Brush?)GetValue(IconColorProperty);
        set => SetValue(IconColorProperty, value);
    }

    public static readonly DependencyProperty IconMarginProperty = DependencyProperty.Register(nameof(IconMargin), typeof(Thickness), typeof(ToolbarRoundIconButton), new PropertyMetadata(new Thickness(9)));
    public Thickness IconMargin
    {
        get => (Thickness)GetValue(IconMarginProperty);
        set => SetValue(IconMarginProperty, value);
    }
    #endregion
    /// <summary>
    /// Overriding the metadata here changes the default Width and Height for this type only, and
    /// callers can still set their own size.
    /// </summary>
    static ToolbarRoundIconButton()
    {
        WidthProperty.OverrideMetadata(typeof(ToolbarRoundIconButton), new FrameworkPropertyMetadata(40.0));
        HeightProperty.OverrideMetadata(typeof(ToolbarRoundIconButton), new FrameworkPropertyMetadata(40.0));
    }

    public ToolbarRoundIconButton()
    {
        this.InitializeComponent();
    }

    private static void OnIconPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ToolbarRoundIconButton)d).FindIconViewBox();
    }

    private void OnLoaded(object d, RoutedEventArgs e)
    {
        FindIconViewBox();
    }

    private ColoredSvgViewbox? _iconViewBox;
    private void FindIconViewBox()
    {
        // Once a viewbox is cached, later calls skip this block, so the binding stays on the first
        // viewbox found.
        if (_iconViewBox == null)
        {
            // GetTemplateChild returns null before the template is applied, and "as" also gives
            // null if the part is not a ContentControl.
            var iconContentControl = GetTemplateChild("PART_IconContent") as ContentControl;
            _iconViewBox = iconContentControl?.Content as ColoredSvgViewbox;
            // The binding uses this button as its source, so later changes to IconColor reach the
            // viewbox's Color.
            _iconViewBox?.SetBinding(ColoredSvgViewbox.ColorProperty, new Binding(nameof(IconColor)) { Source = this });
        }
    }
}
