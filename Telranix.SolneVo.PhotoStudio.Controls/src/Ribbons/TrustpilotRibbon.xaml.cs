/*
 * Ribbon control with a title, subtitle, action text, background, close button and separate like
 * and dislike commands, all exposed as dependency properties for its XAML. Layout follows the same
 * scheme as the paywall ribbon. After InitializeComponent creates the named parts, a SizeChanged
 * handler on the text panel compares the rendered widths of title and subtitle against the panel.
 * It then picks horizontal or vertical stacking.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.Ribbons;

public partial class TrustpilotRibbon : UserControl
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register("Title", typeof(string), typeof(TrustpilotRibbon));

    public static readonly DependencyProperty SubtitleProperty =
        DependencyProperty.Register("Subtitle", typeof(string), typeof(TrustpilotRibbon));

    public static readonly DependencyProperty ActionTextProperty =
        DependencyProperty.Register("ActionText", typeof(string), typeof(TrustpilotRibbon));

    /// <summary>
    /// Defaults to null until a brush is bound.
    /// </summary>
    public static readonly DependencyProperty BorderBackgroundProperty =
        DependencyProperty.Register("BorderBackground", typeof(Brush), typeof(TrustpilotRibbon), new PropertyMetadata(default(Brush)));

    /// <summary>
    /// Kept as a string; the default "0 0 12 0" places its only non-zero value, 12, third, the
    /// right edge in Thickness order.
    /// </summary>
    public static readonly DependencyProperty MarginActionButtonProperty =
        DependencyProperty.Register("MarginActionButton", typeof(string), typeof(TrustpilotRibbon), new PropertyMetadata("0 0 12 0"));

    /// <summary>
    /// Value-type property with no metadata, so it defaults to Visible.
    /// </summary>
    public static readonly DependencyProperty CloseButtonVisibleProperty =
        DependencyProperty.Register("CloseButtonVisible", typeof(Visibility), typeof(TrustpilotRibbon));

    public static readonly DependencyProperty CloseCommandProperty =
        DependencyProperty.Register("CloseCommand", typeof(System.Windows.Input.ICommand), typeof(TrustpilotRibbon));

    /// <summary>
    /// Like and dislike are two independent commands, each null until bound; the control invokes
    /// neither itself.
    /// </summary>
    public static readonly DependencyProperty LikeCommandProperty =
        DependencyProperty.Register("LikeCommand", typeof(System.Windows.Input.ICommand), typeof(TrustpilotRibbon));

    public static readonly DependencyProperty DislikeCommandProperty =
        DependencyProperty.Register("DislikeCommand", typeof(System.Windows.Input.ICommand), typeof(TrustpilotRibbon));

    public TrustpilotRibbon()
    {
        InitializeComponent();

        // Subscribed only after InitializeComponent has populated PART_Text and the two label
        // parts, which the width helpers below read.
        PART_Text.SizeChanged += (d, e) =>
        {
            // Example: a title 250 wide and a subtitle 120 wide sum to 370; a 380-wide panel gives
            // a limit of 360, so the text stacks vertically. Widened to 400, the limit is 380 and
            // the two sit side by side.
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
    /// Width in device-independent units of Title laid out on one line at the title label's font
    /// size; null becomes "", so a missing title adds 0 to the sum. The font family is fixed rather
    /// than read from the label.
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
    /// Subtitle counterpart, sized by PART_Subtitle.FontSize; it is rebuilt on every read and
    /// therefore on every resize.
    /// </summary>
    private double SubtitleWidth => new System.Windows.Media.FormattedText(Subtitle ?? "", CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            new("Segoe UI"), PART_Subtitle.FontSize, System.Windows.Media.Brushes.Black)
        .Width;

    public string ActionText
    {
        get => (string)GetValue(ActionTextProperty);
        set => SetValue(ActionTextProperty, value);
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

    public System.Windows.Input.ICommand LikeCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(LikeCommandProperty);
        set => SetValue(LikeCommandProperty, value);
    }

    public System.Windows.Input.ICommand DislikeCommand
    {
        get => (System.Windows.Input.ICommand)GetValue(DislikeCommandProperty);
        set => SetValue(DislikeCommandProperty, value);
    }
}
