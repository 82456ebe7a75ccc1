/*
 * Turns the red, green, blue and luminance count arrays of a HistogramData into PointCollections
 * sized to the template part named "bd", for the control template to bind to and draw.
 * NotifyPointsChanged rebuilds the four collections, and it runs when Histogram or Power changes
 * and whenever that part is resized. Real points are built only after OnApplyTemplate has found
 * the part and it has a positive height; until then all four properties get one flat placeholder.
 * The control also carries bindable clipping flags that raise routed change events, a hue that is
 * snapped into CurrentHue2, and exposure values that are stored without processing.
 */
using Telranix.SolneVo.Imaging;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls;

/// <summary>
/// The template must contain an element named "bd"; its RenderSize sets the coordinate space of
/// every generated point collection. The Yellow, Cyan, Magenta and White point properties and
/// Channel are stored here but are never filled or read by this class.
/// </summary>
public sealed class HistogramControl : Control
{
    /// <summary>
    /// Every DependencyProperty field is assigned in the static constructor, which also sets each
    /// property's default value and change callback.
    /// </summary>
    public static readonly DependencyProperty HistogramBitmapProperty;
    public static readonly DependencyProperty PowerProperty;
    public static readonly DependencyProperty RedPointsProperty;
    public static readonly DependencyProperty YellowPointsProperty;
    public static readonly DependencyProperty CyanPointsProperty;
    public static readonly DependencyProperty MagentaPointsProperty;
    public static readonly DependencyProperty GreenPointsProperty;
    public static readonly DependencyProperty BluePointsProperty;
    public static readonly DependencyProperty LuminancePointsProperty;
    public static readonly DependencyProperty WhitePointsProperty;
    public static readonly DependencyProperty RedGeometryProperty;
    public static readonly DependencyProperty IsSmoothingEnabledProperty;
    public static readonly DependencyProperty HistogramProperty;
    public static readonly DependencyProperty ChannelProperty;

    [Category("PhotoStudio")]
    [Bindable(true)]
    [Browsable(false)]
    public Brush HistogramBitmap
    {
        get { return (Brush)GetValue(HistogramBitmapProperty); }
        set { SetValue(HistogramBitmapProperty, value); }
    }

    private static void HistogramBitmapPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnHistogramBitmapChanged((Brush)e.OldValue, (Brush)e.NewValue);
    }

    /// <summary>
    /// No work is done here; the brush value is only stored by the dependency property system.
    /// </summary>
    private void OnHistogramBitmapChanged(Brush oldValue, Brush newValue)
    {
    }

    /// <summary>
    /// On each re-template this detaches the size handler from the previous "bd" element before
    /// looking up the new one. Without that step the old element would keep a handler on this
    /// control and could still trigger rebuilds after it has left the visual tree.
    /// </summary>
    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        if (ActiveTemplateBorder != null)
        {
            ActiveTemplateBorder.SizeChanged -= OnBorderSizeChanged;
        }
        // The "as" cast yields null when the part is absent or is not a FrameworkElement;
        // NotifyPointsChanged then keeps producing the flat placeholder.
        ActiveTemplateBorder = (GetTemplateChild("bd") as FrameworkElement);
        if (ActiveTemplateBorder != null)
        {
            ActiveTemplateBorder.SizeChanged += OnBorderSizeChanged;
        }
    }

    /// <summary>
    /// Holds the current template's "bd" element, or null before a template is applied or when the
    /// template lacks the part.
    /// </summary>
    private FrameworkElement ActiveTemplateBorder;
    /// <summary>
    /// The points are in absolute pixel units of the part, so every resize has to rebuild them to
    /// match the new width and height.
    /// </summary>
    private void OnBorderSizeChanged(object sender, SizeChangedEventArgs e)
    {
        NotifyPointsChanged();
    }

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public double Power
    {
        get { return (double)GetValue(PowerProperty); }
        set { SetValue(PowerProperty, value); }
    }

    private static void PowerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnPowerChanged((double)e.OldValue, (double)e.NewValue);
    }

    private void OnPowerChanged(double oldValue, double newValue)
    {
        // A change of Power rebuilds all point sets, but CreatePoints itself does not read Power.
        NotifyPointsChanged();
    }

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public PointCollection RedPoints
    {
        get { return (PointCollection)GetValue(RedPointsProperty); }
        set { SetValue(RedPointsProperty, value); }
    }

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public PointCollection YellowPoints
    {
        get { return (PointCollection)GetValue(YellowPointsProperty); }
        set { SetValue(YellowPointsProperty, value); }
    }

    [Bindable(true)]
    [Browsable(false)]
    [Category("PhotoStudio")]
    public PointCollection CyanPoints
    {
        get { return (PointCollection)GetValue(CyanPointsProperty); }
        set { SetValue(CyanPointsProperty, value); }
    }

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public PointCollection MagentaPoints
    {
        get { return (PointCollection)GetValue(MagentaPointsProperty); }
        set { SetValue(MagentaPointsProperty, value); }
    }

    [Bindable(true)]
    [Browsable(false)]
    [Category("PhotoStudio")]
    public PointCollection GreenPoints
    {
        get { return (PointCollection)GetValue(GreenPointsProperty); }
        set { SetValue(GreenPointsProperty, value); }
    }

    [Browsable(false)]
    [Bindable(true)]
    [Category("PhotoStudio")]
    public PointCollection BluePoints
    {
        get { return (PointCollection)GetValue(BluePointsProperty); }
        set { SetValue(BluePointsProperty, value); }
    }

    [Browsable(false)]
    [Category("PhotoStudio")]
    [Bindable(true)]
    public PointCollection LuminancePoints
    {
        get { return (PointCollection)GetValue(LuminancePointsProperty); }
        set { SetValue(LuminancePointsProperty, value); }
    }

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public PointCollection WhitePoints
    {
        get { return (PointCollection)GetValue(WhitePointsProperty); }
        set { SetValue(WhitePointsProperty, value); }
    }

    [Browsable(false)]
    [Bindable(true)]
    [Category("PhotoStudio")]
    public Geometry RedGeometry
    {
        get { return (Geometry)GetValue(RedGeometryProperty); }
        set { SetValue(RedGeometryProperty, value); }
    }

    [Category("PhotoStudio")]
    [Browsable(false)]
    [Bindable(true)]
    public bool IsSmoothingEnabled
    {
        get { return (bool)GetValue(IsSmoothingEnabledProperty); }
        set { SetValue(IsSmoothingEnabledProperty, value); }
    }

    /// <summary>
    /// Maps one channel's counts to a closed outline in the given size: x spreads bins evenly
    /// across the width and y measures a count downward from the top, so a count equal to maxHeight
    /// reaches y = 0. A null array throws NullReferenceException explicitly instead of failing at
    /// counts.Length.
    /// </summary>
    private PointCollection CreatePoints(int[] counts, Size size, int maxHeight)
    {
        if (counts == null)
        {
            throw new NullReferenceException();
        }
        PointCollection pointCollection = new PointCollection();
        // This first point and the last one lie on the bottom edge just outside the left and right
        // sides, so a filled polygon closes along the baseline and its edges stay out of view.
        pointCollection.Add(new Point(-1.0, size.Height));
        int binCount = counts.Length;
        for (int i = 0; i < binCount; i++)
        {
            double level = counts[i];
            // Smoothing is a 1-4-6-4-1 weighted average over the bin and its two neighbours on
            // each side. Weights for neighbours that do not exist are left out of weightSum, so
            // edge bins are averaged only over what is present. Example at i = 0: level = (6*c0 +
            // 4*c1 + c2) / 11; at an interior bin the divisor is 16.
            if (IsSmoothingEnabled)
            {
                level *= 6.0;
                int weightSum = 6;
                if (i > 0)
                {
                    weightSum += 4;
                    level += (double)counts[i - 1] * 4.0;
                    if (i > 1)
                    {
                        weightSum++;
                        level += (double)counts[i - 2];
                    }
                }
                // The upper bounds are fixed at 255 and 254 rather than taken from binCount, so
                // the neighbour checks assume 256 bins.
                if (i < 255)
                {
                    weightSum += 4;
                    level += (double)counts[i + 1] * 4.0;
                    if (i < 254)
                    {
                        weightSum++;
                        level += (double)counts[i + 2];
                    }
                }
                level /= (double)weightSum;
            }
            // Normalises against the shared peak so that all four channels use the same vertical
            // scale. Counts above maxHeight give a negative y that lies above the top edge.
            level /= (double)maxHeight;
            // Example with width 256, height 100, 256 bins: bin 128 with a normalised level of 0.5
            // becomes (128.5, 50), and bin 255 lands exactly on x = 256.
            pointCollection.Add(new Point(size.Width * ((double)i / (double)(binCount - 1)), size.Height - level * size.Height));
        }
        pointCollection.Add(new Point(size.Width + 1.0, size.Height));
        return pointCollection;
    }

    /// <summary>
    /// Raised after the point collections have been rebuilt, so handlers already see the new
    /// RedPoints, GreenPoints and so on.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<HistogramData> HistogramChanged;

    [Browsable(false)]
    [Bindable(true)]
    [Category("PhotoStudio")]
    public HistogramData Histogram
    {
        get { return (HistogramData)GetValue(HistogramProperty); }
        set { SetValue(HistogramProperty, value); }
    }

    private static void HistogramPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnHistogramChanged((HistogramData)e.OldValue, (HistogramData)e.NewValue);
    }

    private void OnHistogramChanged(HistogramData oldValue, HistogramData newValue)
    {
        // Rebuilding comes before the event is raised, which keeps the bound point properties
        // consistent with the new histogram by the time subscribers run.
        NotifyPointsChanged();
        HistogramChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<HistogramData>(oldValue, newValue));
    }

    /// <summary>
    /// Central rebuild step shared by the template, resize, Power and Histogram callbacks. It
    /// either builds real points for R, G, B and L, or falls back to a flat line when there is no
    /// histogram, no "bd" part, or the part has zero height, as happens before layout.
    /// </summary>
    private void NotifyPointsChanged()
    {
        HistogramData histogram = Histogram;
        if (histogram != null && ActiveTemplateBorder != null && ActiveTemplateBorder.ActualHeight > 0.0)
        {
            // A MaxHeight of 0 is treated as unset and is replaced by Peak. This writes to the
            // HistogramData object itself, so the chosen scale stays on that object for later
            // rebuilds and for any other holder of it.
            if (histogram.MaxHeight == 0)
            {
                histogram.MaxHeight = histogram.Peak;
            }
            int maxHeight = histogram.MaxHeight;
            RedPoints = CreatePoints(histogram.R, ActiveTemplateBorder.RenderSize, maxHeight);
            GreenPoints = CreatePoints(histogram.G, ActiveTemplateBorder.RenderSize, maxHeight);
            BluePoints = CreatePoints(histogram.B, ActiveTemplateBorder.RenderSize, maxHeight);
            LuminancePoints = CreatePoints(histogram.L, ActiveTemplateBorder.RenderSize, maxHeight);
        }
        else
        {
            // The fallback clears RedGeometry and assigns one shared two-point collection to all
            // four channels. Any edit to one of them therefore shows in all four.
            RedGeometry = null;
            PointCollection pointCollection = new PointCollection
            {
                new Point(0.0, 0.0),
                new Point(256.0, 0.0)
            };
            RedPoints = pointCollection;
            GreenPoints = pointCollection;
            BluePoints = pointCollection;
            LuminancePoints = pointCollection;
        }
    }

    [Category("PhotoStudio")]
    [Bindable(true)]
    [Browsable(false)]
    public HistogramChannel Channel
    {
        get { return (HistogramChannel)GetValue(ChannelProperty); }
        set { SetValue(ChannelProperty, value); }
    }

    public static readonly DependencyProperty IsShadowClippingProperty;

    public event RoutedPropertyChangedEventHandler<bool> IsShadowClippingChanged;

    [Category("PhotoStudio")]
    [Browsable(false)]
    [Bindable(true)]
    public bool IsShadowClipping
    {
        get { return (bool)GetValue(IsShadowClippingProperty); }
        set { SetValue(IsShadowClippingProperty, value); }
    }

    private static void IsShadowClippingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnIsShadowClippingChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    /// <summary>
    /// Only forwards the change as a routed-property event; the flag does not alter the generated
    /// points.
    /// </summary>
    private void OnIsShadowClippingChanged(bool oldValue, bool newValue)
    {
        IsShadowClippingChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
    }

    public static readonly DependencyProperty IsHighlightClippingProperty;

    public event RoutedPropertyChangedEventHandler<bool> IsHighlightClippingChanged;

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public bool IsHighlightClipping
    {
        get { return (bool)GetValue(IsHighlightClippingProperty); }
        set { SetValue(IsHighlightClippingProperty, value); }
    }

    private static void IsHighlightClippingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnIsHighlightClippingChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    /// <summary>
    /// Only forwards the change as a routed-property event; the flag does not alter the generated
    /// points.
    /// </summary>
    private void OnIsHighlightClippingChanged(bool oldValue, bool newValue)
    {
        IsHighlightClippingChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<bool>(oldValue, newValue));
    }

    public static readonly DependencyProperty CurrentColorProperty;

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public Color? CurrentColor
    {
        get { return (Color?)GetValue(CurrentColorProperty); }
        set { SetValue(CurrentColorProperty, value); }
    }

    private static void CurrentColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnCurrentColorChanged((Color?)e.OldValue, (Color?)e.NewValue);
    }

    private void OnCurrentColorChanged(Color? oldValue, Color? newValue)
    {
    }

    public static readonly DependencyProperty CurrentHue2Property;

    [Browsable(false)]
    [Category("PhotoStudio")]
    [Bindable(true)]
    public double? CurrentHue2
    {
        get { return (double?)GetValue(CurrentHue2Property); }
        set { SetValue(CurrentHue2Property, value); }
    }

    private static void CurrentHue2PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnCurrentHue2Changed((double?)e.OldValue, (double?)e.NewValue);
    }

    private void OnCurrentHue2Changed(double? oldValue, double? newValue)
    {
    }

    public static readonly DependencyProperty CurrentHueProperty;

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public double? CurrentHue
    {
        get { return (double?)GetValue(CurrentHueProperty); }
        set { SetValue(CurrentHueProperty, value); }
    }

    private static void CurrentHuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((HistogramControl)d).OnCurrentHueChanged((double?)e.OldValue, (double?)e.NewValue);
    }

    /// <summary>
    /// Snaps the hue to the nearest multiple of 30 and stores it in CurrentHue2, and a null hue
    /// clears CurrentHue2. Math.Round uses banker's rounding by default, so ties go to the even
    /// multiple: 44 gives 30, 46 gives 60, 45 (1.5 steps) gives 60, and 15 (0.5 steps) gives 0.
    /// </summary>
    private void OnCurrentHueChanged(double? oldValue, double? newValue)
    {
        if (!newValue.HasValue)
        {
            CurrentHue2 = null;
            return;
        }
        double hueStep = 30.0;
        CurrentHue2 = hueStep * Math.Round(newValue.Value / hueStep);
    }

    /// <summary>
    /// ISOSpeed, ShutterSpeed, FocalLength and Aperture are registered without change callbacks.
    /// They are plain storage for bindings and do not affect any computation in this class.
    /// </summary>
    public static readonly DependencyProperty ISOSpeedProperty;

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public ushort? ISOSpeed
    {
        get { return (ushort?)GetValue(ISOSpeedProperty); }
        set { SetValue(ISOSpeedProperty, value); }
    }

    public static readonly DependencyProperty ShutterSpeedProperty;

    [Bindable(true)]
    [Browsable(false)]
    [Category("PhotoStudio")]
    public double? ShutterSpeed
    {
        get { return (double?)GetValue(ShutterSpeedProperty); }
        set { SetValue(ShutterSpeedProperty, value); }
    }

    public static readonly DependencyProperty FocalLengthProperty;

    [Browsable(false)]
    [Category("PhotoStudio")]
    [Bindable(true)]
    public double? FocalLength
    {
        get { return (double?)GetValue(FocalLengthProperty); }
        set { SetValue(FocalLengthProperty, value); }
    }

    public static readonly DependencyProperty ApertureProperty;

    [Bindable(true)]
    [Category("PhotoStudio")]
    [Browsable(false)]
    public double? Aperture
    {
        get { return (double?)GetValue(ApertureProperty); }
        set { SetValue(ApertureProperty, value); }
    }

    /// <summary>
    /// Registers every dependency property together with its default value. Power starts at 1.0,
    /// smoothing starts enabled, Channel starts at RGB, and both clipping flags start false.
    /// </summary>
    static HistogramControl()
    {
        HistogramBitmapProperty = DependencyProperty.Register("HistogramBitmap", typeof(Brush), typeof(HistogramControl), new PropertyMetadata(null, HistogramBitmapPropertyChanged));
        PowerProperty = DependencyProperty.Register("Power", typeof(double), typeof(HistogramControl), new PropertyMetadata(1.0, PowerPropertyChanged));
        RedPointsProperty = DependencyProperty.Register("RedPoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        YellowPointsProperty = DependencyProperty.Register("YellowPoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        CyanPointsProperty = DependencyProperty.Register("CyanPoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        MagentaPointsProperty = DependencyProperty.Register("MagentaPoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        GreenPointsProperty = DependencyProperty.Register("GreenPoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        BluePointsProperty = DependencyProperty.Register("BluePoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        LuminancePointsProperty = DependencyProperty.Register("LuminancePoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        WhitePointsProperty = DependencyProperty.Register("WhitePoints", typeof(PointCollection), typeof(HistogramControl), new FrameworkPropertyMetadata(null));
        RedGeometryProperty = DependencyProperty.Register("RedGeometry", typeof(Geometry), typeof(HistogramControl), new PropertyMetadata(null));
        IsSmoothingEnabledProperty = DependencyProperty.Register("IsSmoothingEnabled", typeof(bool), typeof(HistogramControl), new PropertyMetadata(true));
        HistogramProperty = DependencyProperty.Register("Histogram", typeof(HistogramData), typeof(HistogramControl), new FrameworkPropertyMetadata(null, HistogramPropertyChanged));
        ChannelProperty = DependencyProperty.Register("Channel", typeof(HistogramChannel), typeof(HistogramControl), new PropertyMetadata(HistogramChannel.RGB));
        // The Journal option marks the clipping flags to be kept in navigation history; the same
        // applies to IsHighlightClipping below.
        IsShadowClippingProperty = DependencyProperty.Register("IsShadowClipping", typeof(bool), typeof(HistogramControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Journal, IsShadowClippingPropertyChanged));
        IsHighlightClippingProperty = DependencyProperty.Register("IsHighlightClipping", typeof(bool), typeof(HistogramControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.Journal, IsHighlightClippingPropertyChanged));
        CurrentColorProperty = DependencyProperty.Register("CurrentColor", typeof(Color?), typeof(HistogramControl), new PropertyMetadata(null, CurrentColorPropertyChanged));
        CurrentHue2Property = DependencyProperty.Register("CurrentHue2", typeof(double?), typeof(HistogramControl), new PropertyMetadata(null, CurrentHue2PropertyChanged));
        CurrentHueProperty = DependencyProperty.Register("CurrentHue", typeof(double?), typeof(HistogramControl), new PropertyMetadata(null, CurrentHuePropertyChanged));
        ISOSpeedProperty = DependencyProperty.Register("ISOSpeed", typeof(ushort?), typeof(HistogramControl), new PropertyMetadata(null));
        ShutterSpeedProperty = DependencyProperty.Register("ShutterSpeed", typeof(double?), typeof(HistogramControl), new PropertyMetadata(null));
        FocalLengthProperty = DependencyProperty.Register("FocalLength", typeof(double?), typeof(HistogramControl), new PropertyMetadata(null));
        ApertureProperty = DependencyProperty.Register("Aperture", typeof(double?), typeof(HistogramControl), new PropertyMetadata(null));
        // Overriding DefaultStyleKey makes WPF look up the theme style keyed by this type, which
        // is where the template with the "bd" part is expected to come from.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(HistogramControl), new FrameworkPropertyMetadata(typeof(HistogramControl)));
    }

    /// <summary>
    /// Each instance gets its own HistogramData, because the registered default for Histogram is
    /// null. Assigning it fires the Histogram change callback immediately, and since no template
    /// has been applied yet that produces the flat placeholder points.
    /// </summary>
    public HistogramControl()
    {
        // The object is built with 256, which matches the bin bounds that CreatePoints assumes
        // when it smooths.
        HistogramData histogramData = new(256);
        Histogram = histogramData;
    }
}
