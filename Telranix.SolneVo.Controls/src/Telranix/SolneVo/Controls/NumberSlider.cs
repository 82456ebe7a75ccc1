using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls;
/// <summary>
/// Range control combining a slider and a number box, with a header, icons
/// and number presets. IsDragging is set to True when the user starts
/// dragging the thumb, and set to False when the user stops dragging.
/// </summary>
public class NumberSlider : RangeBase
{
    /// <summary>
    /// Drag properties
    /// </summary>
    private static readonly DependencyPropertyKey IsDraggingPropertyKey =
        DependencyProperty.RegisterReadOnly(
                "IsDragging",
                typeof(bool),
                typeof(NumberSlider),
                new PropertyMetadata(false));

    /// <summary>
    /// IsDragging Dependency Property
    /// </summary>
    public static readonly DependencyProperty IsDraggingProperty =
            IsDraggingPropertyKey.DependencyProperty;
    /// <summary>
    /// HeaderTemplate Dependency Property
    /// </summary>
    public static readonly DependencyProperty HeaderTemplateProperty =
        DependencyProperty.Register(
                "HeaderTemplate",
                typeof(DataTemplate),
                typeof(NumberSlider),
                new PropertyMetadata(null));

    /// <summary>
    /// Header Dependency Property
    /// </summary>
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(
                "Header",
                typeof(object),
                typeof(NumberSlider),
                new PropertyMetadata(null));

    /// <summary>
    /// TextBoxIcon Dependency Property
    /// </summary>
    public static readonly DependencyProperty TextBoxIconProperty =
        DependencyProperty.Register(
                nameof(TextBoxIcon),
                typeof(IconElement),
                typeof(NumberSlider),
                new PropertyMetadata(null));

    /// <summary>
    /// TextBoxWidth Dependency Property
    /// </summary>
    public static readonly DependencyProperty TextBoxWidthProperty =
        DependencyProperty.Register(
                nameof(TextBoxWidth),
                typeof(double),
                typeof(NumberSlider),
                new PropertyMetadata(80.0));

    /// <summary>
    /// SliderMinIcon Dependency Property
    /// </summary>
    public static readonly DependencyProperty SliderMinIconProperty =
        DependencyProperty.Register(
                nameof(SliderMinIcon),
                typeof(IconElement),
                typeof(NumberSlider),
                new PropertyMetadata(null));

    /// <summary>
    /// SliderMaxIcon Dependency Property
    /// </summary>
    public static readonly DependencyProperty SliderMaxIconProperty =
        DependencyProperty.Register(
                nameof(SliderMaxIcon),
                typeof(IconElement),
                typeof(NumberSlider),
                new PropertyMetadata(null));

    /// <summary>
    /// DefaultValue Dependency Property
    /// </summary>
    public static readonly DependencyProperty DefaultValueProperty =
        DependencyProperty.Register(
                nameof(DefaultValue),
                typeof(double),
                typeof(NumberSlider),
                new PropertyMetadata(0.0));

    /// <summary>
    /// CornerRadius Dependency Property
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(
                "CornerRadius",
                typeof(CornerRadius),
                typeof(NumberSlider),
                new PropertyMetadata(new CornerRadius()));

    /// <summary>
    /// Dependency property for <see cref="TextAlignment"/>
    /// </summary>
    public static readonly DependencyProperty TextAlignmentProperty =
        DependencyProperty.Register(
            nameof(TextAlignment),
            typeof(TextAlignment),
            typeof(NumberSlider),
            new PropertyMetadata(TextAlignment.Right));
    /// <summary>
    /// Dependency property for <see cref="NumberFormatter"/>
    /// </summary>
    public static readonly DependencyProperty NumberFormatterProperty =
        DependencyProperty.Register(
            nameof(NumberFormatter),
            typeof(INumberFormatter),
            typeof(NumberSlider),
            new PropertyMetadata(null));

    /// <summary>
    /// Dependency property for <see cref="Preset"/>
    /// </summary>
    public static readonly DependencyProperty PresetProperty =
        DependencyProperty.Register(
                nameof(Preset),
                typeof(NumberSliderPreset),
                typeof(NumberSlider),
                new PropertyMetadata(NumberSliderPreset.Default, PresetPropertyChangedCallback));

    /// <summary>
    /// Points the default style lookup to this type so its theme template, with PART_Slider and
    /// PART_NumberBox, is applied.
    /// </summary>
    static NumberSlider()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(NumberSlider),
            new FrameworkPropertyMetadata(typeof(NumberSlider)));
    }

    /// <summary>
    /// Instantiate a default NumberSlider.
    /// </summary>
    public NumberSlider()
        : base()
    {
    }

    /// <summary>
    /// Gets the template parts and tracks the dragging of the inner slider.
    /// </summary>
    public override void OnApplyTemplate()
    {
        // Unhooks the old inner slider before taking the new template parts, so a reapplied
        // template does not keep handlers on a discarded slider.
        if (_innerSlider != null)
        {
            _innerSlider.ThumbDragStarted -= OnThumbDragStarted;
            _innerSlider.ThumbDragCompleted -= OnThumbDragCompleted;
        }

        base.OnApplyTemplate();

        // Missing parts give null; drag tracking is then skipped and IsDragging stays unchanged.
        _innerSlider = GetTemplateChild("PART_Slider") as Slider;
        _numberBox = GetTemplateChild("PART_NumberBox") as NumberBox;

        if (_innerSlider != null)
        {
            _innerSlider.ThumbDragStarted += OnThumbDragStarted;
            _innerSlider.ThumbDragCompleted += OnThumbDragCompleted;
        }

        // Reapplies the preset after the template loads so the formatter is set even when Preset
        // kept its default value.
        OnPresetChanged();
    }

    private void OnThumbDragCompleted(object sender, DragCompletedEventArgs e)
    {
        IsDragging = false;
    }

    private void OnThumbDragStarted(object sender, DragStartedEventArgs e)
    {
        IsDragging = true;
    }

    private Slider? _innerSlider;
    private NumberBox? _numberBox;

    /// <summary>
    /// Is the slider currently being dragged ?
    /// </summary>
    public bool IsDragging
    {
        get => (bool)GetValue(IsDraggingProperty);
        // The read-only key keeps IsDragging settable only inside the assembly while bindings can
        // still observe it.
        internal set => SetValue(IsDraggingPropertyKey, value);
    }

    /// <summary>
    /// Composite template content displayed in the HeaderContentPresenter.
    /// This is a dependency property.
    /// </summary>
    public DataTemplate HeaderTemplate
    {
        get => (DataTemplate)GetValue(HeaderTemplateProperty);
        set => SetValue(HeaderTemplateProperty, value);
    }

    /// <summary>
    /// The data content of the header.
    /// This is a dependency property.
    /// </summary>
    public object Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    /// <summary>
    /// Icon of the text box.
    /// This is a dependency property.
    /// </summary>
    public IconElement TextBoxIcon
    {
        get => (IconElement)GetValue(TextBoxIconProperty);
        set => SetValue(TextBoxIconProperty, value);
    }

    /// <summary>
    /// The width of the text box. This is a dependency property.
    /// </summary>
    public double TextBoxWidth
    {
        get => (double)GetValue(TextBoxWidthProperty);
        set => SetValue(TextBoxWidthProperty, value);
    }

    /// <summary>
    /// Icon for the minimum end of the slider.
    /// This is a dependency property.
    /// </summary>
    public IconElement SliderMinIcon
    {
        get => (IconElement)GetValue(SliderMinIconProperty);
        set => SetValue(SliderMinIconProperty, value);
    }

    /// <summary>
    /// Icon for the maximum end of the slider.
    /// This is a dependency property.
    /// </summary>
    public IconElement SliderMaxIcon
    {
        get => (IconElement)GetValue(SliderMaxIconProperty);
        set => SetValue(SliderMaxIconProperty, value);
    }

    /// <summary>
    /// The default value.
    /// This is a dependency property.
    /// </summary>
    public double DefaultValue
    {
        get => (double)GetValue(DefaultValueProperty);
        set => SetValue(DefaultValueProperty, value);
    }

    /// <summary>
    /// Determines the CornerRadius for the background of the Text Box
    /// </summary>
    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    /// <summary>
    /// Gets or sets how the text should be aligned in the number box.
    /// </summary>
    /// <value>One of the <see cref="TextAlignment"/> values.</value>
    public TextAlignment TextAlignment
    {
        get => (TextAlignment)GetValue(TextAlignmentProperty);
        set => SetValue(TextAlignmentProperty, value);
    }

    /// <summary>
    /// Returns the NumberFormatter that this control uses to format the value.
    /// </summary>
    public INumberFormatter? NumberFormatter
    {
        get => (INumberFormatter)GetValue(NumberFormatterProperty);
        set => SetValue(NumberFormatterProperty, value);
    }

    /// <summary>
    /// Gets or sets the number preset.
    /// </summary>
    public NumberSliderPreset Preset
    {
        get => (NumberSliderPreset)GetValue(PresetProperty);
        set => SetValue(PresetProperty, value);
    }

    private static void PresetPropertyChangedCallback(DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs e)
    {
        NumberSlider numberslider = (NumberSlider)dependencyObject;
        numberslider.OnPresetChanged();
    }

    /// <summary>
    /// Each known preset replaces NumberFormatter, overwriting any formatter set directly; Default
    /// and unknown presets leave it as is.
    /// </summary>
    private void OnPresetChanged()
    {
        var preset = Preset;

        switch (preset)
        {
            case NumberSliderPreset.Percent:
                {
                    var rounder = new IncrementNumberRounder();
                    rounder.Increment = 0.01;
                    rounder.RoundingAlgorithm = RoundingAlgorithm.RoundHalfAwayFromZero;

                    var formatting = new PercentFormatter();
                    formatting.IntegerDigits = 1;
                    formatting.FractionDigits = 0;
                    formatting.NumberRounder = rounder;
                    formatting.IsSignAlwaysDisplayed = true;

                    NumberFormatter = formatting;
                }
                break;

            case NumberSliderPreset.Exposure:
                {
                    var rounder = new IncrementNumberRounder();
                    rounder.Increment = 0.01;
                    rounder.RoundingAlgorithm = RoundingAlgorithm.RoundHalfAwayFromZero;

                    var formatting = new DecimalFormatter();
                    formatting.IntegerDigits = 1;
                    formatting.FractionDigits = 1;
                    formatting.NumberRounder = rounder;
                    formatting.IsSignAlwaysDisplayed = true;

                    NumberFormatter = formatting;
                }
                break;
            case NumberSliderPreset.FontSize:
                {
                    var rounder = new IncrementNumberRounder();
                    rounder.Increment = 0.01;
                    rounder.RoundingAlgorithm = RoundingAlgorithm.RoundHalfAwayFromZero;

                    var formatting = new DecimalFormatter();
                    formatting.IntegerDigits = 1;
                    formatting.FractionDigits = 1;
                    formatting.NumberRounder = rounder;
                    formatting.IsSignAlwaysDisplayed = true;

                    NumberFormatter = formatting;
                }
                break;

            case NumberSliderPreset.Resolution:
                {
                    // This rounder is built but not attached, so the resolution formatter parses
                    // without rounding.
                    var rounder = new IncrementNumberRounder();
                    rounder.Increment = 0.25;
                    rounder.RoundingAlgorithm = RoundingAlgorithm.RoundUp;

                    // Values in this preset are in pixels per inch and shown with the px/in unit.
                    var formatting = new NumberFormatter(NumberFormatterEnum.ResolutionPpi);
                    NumberFormatter = formatting;
                }
                break;

            case NumberSliderPreset.Test:
                {
                    var rounder = new IncrementNumberRounder();
                    rounder.Increment = 0.25;
                    rounder.RoundingAlgorithm = RoundingAlgorithm.RoundUp;

                    var formatting = new DecimalFormatter();
                    formatting.IntegerDigits = 1;
                    formatting.FractionDigits = 2;
                    formatting.NumberRounder = rounder;
                    formatting.IsSignAlwaysDisplayed = true;

                    NumberFormatter = formatting;
                }
                break;

            default:
                break;
        }
    }
}
