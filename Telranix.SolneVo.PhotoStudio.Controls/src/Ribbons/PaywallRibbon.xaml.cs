/*
 * Ribbon control that exposes a title, subtitle, optional icon-and-text action button, close
 * button and background as dependency properties for its XAML layout to bind. Once
 * InitializeComponent has built the named parts, a SizeChanged handler on the text panel measures
 * the title and subtitle as rendered text. It then switches that panel between side-by-side and
 * stacked layout. The action and close commands are held as properties for the host to supply.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Ribbons;

public partial class PaywallRibbon : UserControl
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(PaywallRibbon));

    public static readonly DependencyProperty SubtitleProperty =
        DependencyProperty.Register("Subtitle", typeof(string), typeof(PaywallRibbon));

    public static readonly DependencyProperty ActionTextProperty =
        DependencyProperty.Register("ActionText", typeof(string), typeof(PaywallRibbon));

    /// <summary>
    /// Nullable enum with no default metadata, so it starts as null until the host assigns an icon.
    /// </summary>
    public static readonly DependencyProperty ActionIconProperty =
        DependencyProperty.Register("ActionIcon", typeof(CommonSvgIconType?), typeof(PaywallRibbon));

    public static readonly DependencyProperty BorderBackgroundProperty =
        DependencyProperty.Register("BorderBackground", typeof(Brush), typeof(PaywallRibbon), new PropertyMetadata(default(Brush)));

    /// <summary>
    /// Held as text rather than a Thickness; in the default "0 0 12 0" the only non-zero value, 12,
    /// sits third, which Thickness order reads as the right edge.
    /// </summary>
    public static readonly DependencyProperty MarginActionButtonProperty =
        DependencyProperty.Register("MarginActionButton", typeof(string), typeof(PaywallRibbon), new PropertyMetadata("0 0 12 0"));

    /// <summary>
    /// Registered without metadata, so the value starts at default(Visibility), which is Visible;
    /// the close button shows unless the host hides it.
    /// </summary>
    public static readonly DependencyProperty CloseButtonVisibleProperty =
        DependencyProperty.Register("CloseButtonVisible", typeof(Visibility), typeof(PaywallRibbon));

    /// <summary>
    /// Both commands default to null; the control runs no logic of its own for them.
    /// </summary>
    public static readonly DependencyProperty CloseCommandProperty =
        DependencyProperty.Register("CloseCommand", typeof(System.Windows.Input.ICommand), typeof(PaywallRibbon));

    public static readonly DependencyProperty ActionCommandProperty =
        DependencyProperty.Register("ActionCommand", typeof(System.Windows.Input.ICommand), typeof(PaywallRibbon));

    public PaywallRibbon()
    {
        InitializeComponent();

        // Hooked after InitializeComponent because PART_Text, PART_Title and PART_Subtitle are
        // assigned by it; attaching earlier would dereference null. The handler runs on each
        // resize of the text panel.
        PART_Text.SizeChanged += (d, e) =>
        {
            // Stacks title and subtitle when their combined natural width exceeds the panel width
            // less 20 units. Example: widths 180 and 150 give 330, and a 340-wide panel leaves
            // 320, so the layout goes Vertical; at 400 wide the limit is 380 and it stays
            // Horizontal.
            PART_Text.Orientation = TitleWidth + SubtitleWidth > PART_Text.ActualWidth - 20
                ? Orientation.Vertical
                : Orientation.Horizontal;
        };
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Measures the title as one unwrapped line at PART_Title's font size with a fixed font family;
    /// a null Title measures as an empty string, width 0. The brush only satisfies the
    /// FormattedText constructor and does not change the width. A new FormattedText is built on
    /// every read.
    /// </summary>
    private double TitleWidth => new System.Windows.Media.FormattedText(Title ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new("Segoe UI"), PART_Title.FontSize, System.Windows.Media.Brushes.Black)
        .Width;

    public string Subtitle
    {
        get => (string)GetValue(SubtitleProperty);
        set => SetValue(SubtitleProperty, value);
    }

    /// <summary>
    /// Same measurement for the subtitle, sized by PART_Subtitle's font size.
    /// </summary>
    private double SubtitleWidth => new System.Windows.Media.FormattedText(Subtitle ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new("Segoe UI"), PART_Subtitle.FontSize, System.Windows.Media.Brushes.Black)
        .Width;

    public string ActionText
    {
        get => (string)GetValue(ActionTextProperty);
        set => SetValue(ActionTextProperty, value);
    }

    public CommonSvgIconType? ActionIcon
    {
        get => (CommonSvgIconType?)GetValue(ActionIconProperty);
        set => SetValue(ActionIconProperty, value);
    }

    public Brush BorderBackground
    {
        get => (Brush)GetValue(BorderBackgroundProperty);
        set => SetValue(BorderBackgroundProperty, value);
    }

    public string MarginActionButton
    {
        get => (string)GetValue(MarginActionButtonProperty);
        set => SetValue(MarginActionButtonProperty, value);
    }

    public Visibility CloseButtonVisible
    {
        get => (Visibility)GetValue(CloseButtonVisibleProperty);
        set => SetValue(CloseButtonVisibleProperty, value);
    }

    public System.Windows.Input.ICommand CloseCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public System.Windows.Input.ICommand ActionCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(ActionCommandProperty);
        set => SetValue(ActionCommandProperty, value);
    }
}
