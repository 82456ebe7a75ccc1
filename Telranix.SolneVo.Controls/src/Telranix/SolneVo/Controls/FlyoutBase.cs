using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Base class for flyouts.
/// </summary>
public class FlyoutBase : ContextMenu
{
    /// <summary>
    /// Identifies the <see cref="CornerRadius"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
        nameof(CornerRadius), typeof(CornerRadius), typeof(FlyoutBase), new PropertyMetadata(default(CornerRadius)), ValidateCornerRadius);

    /// <summary>
    /// Gets or sets the corner radius.
    /// </summary>
    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    private static bool ValidateCornerRadius(object value)
    {
        // Passing false for every flag makes negative, NaN and infinite radii invalid. When this
        // returns false, SetValue throws ArgumentException and the old value is kept.
        return ((CornerRadius)value).IsValid(false, false, false, false);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FlyoutBase"/> class.
    /// </summary>
    public FlyoutBase()
    {
        // Custom placement makes WPF call PlacePopup, which turns CustomPlacement into real
        // positions.
        Placement = PlacementMode.Custom;
        // The callback is set for each instance, so a subclass that replaces it stops using
        // CustomPlacement.
        CustomPopupPlacementCallback = PlacePopup;
    }

    /// <summary>
    /// Identifies the <see cref="CustomPlacement"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CustomPlacementProperty = DependencyProperty.Register(
        nameof(CustomPlacement), typeof(FlyoutPlacementMode), typeof(FlyoutBase), new(FlyoutPlacementMode.Auto, OnCustomPlacementPropertyChanged));

    /// <summary>
    /// Gets or sets the placement of the popup on the flyout target.
    /// </summary>
    public FlyoutPlacementMode CustomPlacement
    {
        get => (FlyoutPlacementMode)GetValue(CustomPlacementProperty);
        set => SetValue(CustomPlacementProperty, value);
    }

    private static void OnCustomPlacementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((FlyoutBase)d).OnCustomPlacementChanged((FlyoutPlacementMode)e.OldValue, (FlyoutPlacementMode)e.NewValue);
    }

    /// <summary>
    /// Is called when the value of the <see cref="CustomPlacement"/> property changed.
    /// </summary>
    /// <param name="oldValue">The old value.</param>
    /// <param name="newValue">The new value.</param>
    protected virtual void OnCustomPlacementChanged(FlyoutPlacementMode oldValue, FlyoutPlacementMode newValue)
    {
        // Placement is forced back to Custom whenever CustomPlacement changes. Without this, a
        // Placement set elsewhere would silently stop CustomPlacement from taking effect.
        Placement = PlacementMode.Custom;
    }

    /// <summary>
    /// Identifies the <see cref="Depth"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty DepthProperty = DependencyProperty.Register(
        nameof(Depth), typeof(double), typeof(FlyoutBase), new(32d));

    /// <summary>
    /// Gets or sets the depth.
    /// </summary>
    public double Depth
    {
        get => (double)GetValue(DepthProperty);
        set => SetValue(DepthProperty, value);
    }

    /// <summary>
    /// Gets the placements used to position the flyout popup.
    /// </summary>
    /// <param name="popupSize">The size of the popup.</param>
    /// <param name="targetSize">The size of the target.</param>
    /// <param name="offset">The offset.</param>
    /// <returns>The placements.</returns>
    public CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
    {
        // Opening is raised from inside the placement callback, not from an open notification. It
        // therefore fires each time WPF asks for placement, before any position is returned.
        OnOpening(new RoutedEventArgs(OpeningEvent, this));

        var dpiScale = this.GetDpi();
        // The callback sizes are in device pixels, so Depth (in device-independent units) is
        // scaled to match. For example, Depth 32 at PixelsPerDip 1.5 gives 48. With no drop shadow
        // the depth is 0, so no shift is applied.
        var depth = HasDropShadow ? Depth * dpiScale.PixelsPerDip : 0d;
        // This moves every placement up and left by 0.9 of the depth so the shadow area around the
        // content does not push it away from the target. With depth 48 the shift is (-43.2,
        // -43.2).
        var shadowMargin = new Vector(-.9 * depth, -.9 * depth);
        var placementMargin = PlacementMargin;

        // Offsets are relative to the target's top-left corner. A centred axis uses (target -
        // popup) * .5, so a 100-wide target with a 200-wide popup gives x = -50.
        switch (CustomPlacement)
        {
            // The popup's bottom sits PlacementMargin.Bottom above the target. A 60-high popup
            // with the default margin of 8 gives y = -68.
            case FlyoutPlacementMode.Top:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point((targetSize.Width - popupSize.Width) * .5, -popupSize.Height - placementMargin.Bottom),
                    PopupPrimaryAxis.Vertical)};

            // The top edge sits PlacementMargin.Top below the target's bottom edge.
            case FlyoutPlacementMode.Bottom:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point((targetSize.Width - popupSize.Width) * .5, targetSize.Height + placementMargin.Top),
                    PopupPrimaryAxis.Vertical)};

            // The popup's right edge sits PlacementMargin.Right left of the target.
            case FlyoutPlacementMode.Left:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(-popupSize.Width - placementMargin.Right, (targetSize.Height - popupSize.Height) * .5),
                    PopupPrimaryAxis.Horizontal)};

            // The popup's left edge sits PlacementMargin.Left right of the target.
            case FlyoutPlacementMode.Right:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(targetSize.Width + placementMargin.Left, (targetSize.Height - popupSize.Height) * .5),
                    PopupPrimaryAxis.Horizontal)};

            // Left edges line up, so x is 0 and only the vertical gap applies.
            case FlyoutPlacementMode.TopEdgeAlignedLeft:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(0, -popupSize.Height - placementMargin.Bottom),
                    PopupPrimaryAxis.Vertical)};

            // Right edges line up: x = target width - popup width, which is negative when the
            // popup is wider.
            case FlyoutPlacementMode.TopEdgeAlignedRight:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(targetSize.Width - popupSize.Width, -popupSize.Height - placementMargin.Bottom),
                    PopupPrimaryAxis.Vertical)};

            case FlyoutPlacementMode.BottomEdgeAlignedLeft:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(0, targetSize.Height + placementMargin.Top),
                    PopupPrimaryAxis.Vertical)};

            case FlyoutPlacementMode.BottomEdgeAlignedRight:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(targetSize.Width - popupSize.Width, targetSize.Height + placementMargin.Top),
                    PopupPrimaryAxis.Vertical)};

            // Top edges line up, and the horizontal gap still uses PlacementMargin.Right.
            case FlyoutPlacementMode.LeftEdgeAlignedTop:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(-popupSize.Width - placementMargin.Right, 0),
                    PopupPrimaryAxis.Horizontal)};

            // Bottom edges line up: y = target height - popup height.
            case FlyoutPlacementMode.LeftEdgeAlignedBottom:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(-popupSize.Width - placementMargin.Right, targetSize.Height - popupSize.Height),
                    PopupPrimaryAxis.Horizontal)};

            case FlyoutPlacementMode.RightEdgeAlignedTop:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(targetSize.Width + placementMargin.Left, 0),
                    PopupPrimaryAxis.Horizontal)};

            case FlyoutPlacementMode.RightEdgeAlignedBottom:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point(targetSize.Width + placementMargin.Left, targetSize.Height - popupSize.Height),
                    PopupPrimaryAxis.Horizontal)};

            // Full has no sizing of its own here and is placed exactly like Center, with no margin
            // applied.
            case FlyoutPlacementMode.Full:
            case FlyoutPlacementMode.Center:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point((targetSize.Width - popupSize.Width) * .5, (targetSize.Height - popupSize.Height) * .5),
                    PopupPrimaryAxis.Horizontal)};

            // Any unlisted value falls back to Auto. Two candidates are returned, below first and
            // then above, and WPF tries them in that order when one does not fit on screen.
            case FlyoutPlacementMode.Auto:
            default:
                return new[]{new CustomPopupPlacement(
                    shadowMargin + new Point((targetSize.Width - popupSize.Width) * .5, targetSize.Height + placementMargin.Top),
                    PopupPrimaryAxis.Vertical), new CustomPopupPlacement(
                    shadowMargin + new Point((targetSize.Width - popupSize.Width) * .5, -popupSize.Height - placementMargin.Bottom),
                    PopupPrimaryAxis.Vertical)};
        }
    }

    /// <summary>
    /// Identifies the <see cref="PlacementMargin"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty PlacementMarginProperty = DependencyProperty.Register(
        nameof(PlacementMargin), typeof(Thickness), typeof(FlyoutBase), new(new Thickness(8d)));

    /// <summary>
    /// Gets or sets the placement margin.
    /// </summary>
    public Thickness PlacementMargin
    {
        get => (Thickness)GetValue(PlacementMarginProperty);
        set => SetValue(PlacementMarginProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="LightDismissOverlayMode"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty LightDismissOverlayModeProperty = DependencyProperty.Register(
        nameof(LightDismissOverlayMode), typeof(LightDismissOverlayMode), typeof(FlyoutBase), new(LightDismissOverlayMode.Auto));

    /// <summary>
    /// Gets or sets the mode of the light-dismiss overlay. 
    /// </summary>
    public LightDismissOverlayMode LightDismissOverlayMode
    {
        get => (LightDismissOverlayMode)GetValue(LightDismissOverlayModeProperty);
        set => SetValue(LightDismissOverlayModeProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="Opening"/> routed event.
    /// </summary>
    public static readonly RoutedEvent OpeningEvent = EventManager.RegisterRoutedEvent(
        nameof(Opening), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(FlyoutBase));

    /// <summary>
    /// Occurs when the flyout is being opened.
    /// </summary>
    public event RoutedEventHandler Opening
    {
        add => AddHandler(OpeningEvent, value);
        remove => RemoveHandler(OpeningEvent, value);
    }

    /// <summary>
    /// Called when the flyout is being opened.
    /// </summary>
    /// <param name="e">The event data.</param>
    /// <remarks>
    /// The method implementation should call <see cref="UIElement.RaiseEvent"/>.
    /// </remarks>
    protected virtual void OnOpening(RoutedEventArgs e)
    {
        RaiseEvent(e);
    }

    /// <summary>
    /// Identifies the <see cref="Header"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
        nameof(Header), typeof(object), typeof(FlyoutBase), new(default(object)));

    /// <summary>
    /// Gets or sets the header content.
    /// </summary>
    public object? Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="HeaderTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register(
        nameof(HeaderTemplate), typeof(DataTemplate), typeof(FlyoutBase), new(default(DataTemplate)));

    /// <summary>
    /// Gets or sets the header template.
    /// </summary>
    public DataTemplate? HeaderTemplate
    {
        get => (DataTemplate?)GetValue(HeaderTemplateProperty);
        set => SetValue(HeaderTemplateProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="Footer"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterProperty = DependencyProperty.Register(
        nameof(Footer), typeof(object), typeof(FlyoutBase), new(default(object)));

    /// <summary>
    /// Gets or sets the footer content.
    /// </summary>
    public object? Footer
    {
        get => GetValue(FooterProperty);
        set => SetValue(FooterProperty, value);
    }

    /// <summary>
    /// Identifies the <see cref="FooterTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterTemplateProperty = DependencyProperty.Register(
        nameof(FooterTemplate), typeof(DataTemplate), typeof(FlyoutBase), new(default(DataTemplate)));

    /// <summary>
    /// Gets or sets the footer template.
    /// </summary>
    public DataTemplate? FooterTemplate
    {
        get => (DataTemplate?)GetValue(FooterTemplateProperty);
        set => SetValue(FooterTemplateProperty, value);
    }

    static FlyoutBase()
    {
        // Placement defaults to Custom for this type, so a flyout keeps routing through PlacePopup
        // even before the constructor runs.
        PlacementProperty.OverrideMetadata(typeof(FlyoutBase), new FrameworkPropertyMetadata(PlacementMode.Custom));
    }
}
