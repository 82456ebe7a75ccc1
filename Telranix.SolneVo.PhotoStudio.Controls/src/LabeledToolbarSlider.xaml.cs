/*
 * Keeps a text box and a slider in step with a two-way bindable numeric Value, and shows that
 * number as text through a converter group. The group gets a rounding converter and a units
 * converter on the first Loaded event, and ValueRounding and ValueUnitsDecorator are read only at
 * that point. When Value is set from outside, the slider handler is detached while the slider and
 * text are updated, so the change does not come back as a slider edit. When the slider moves, the
 * text always follows. Value is committed and ValueChanged is raised either at once or, if
 * CanChangeValueOnDrag is false, only when the drag completes. Pressing Enter in the text box
 * parses the typed number back into the slider, which then goes through the same slider path.
 */
#region Usings

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.SolneVo.PhotoStudio.Controls.Converters;

#endregion

namespace Telranix.SolneVo.PhotoStudio.Controls;

/// <summary>
/// LabeledToolbarSlider control which contains a label, a text box to enter a value and a slider.
/// </summary>
public partial class LabeledToolbarSlider : UserControl
{
    #region Constructors

    /// <summary>
    /// Creates a new LabeledToolbarSlider.
    /// </summary>
    public LabeledToolbarSlider()
    {
        InitializeComponent();
    }

    #endregion

    #region Events

    /// <summary>
    /// Event triggered when the value changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<double>? ValueChanged;

    #endregion

    #region Delegates & Events

    /// <summary>
    /// Loaded can fire again when the control is re-added to the visual tree. The _IsLoaded guard
    /// stops the converters from being added to the group twice and stops OnSliderValueChanged from
    /// being subscribed twice.
    /// </summary>
    private void UIElementLoaded( object d, RoutedEventArgs e )
    {
        if ( !_IsLoaded )
        {
            // The rounding converter is also kept in its own field because UpdateValueFromText
            // needs a plain rounded number, without the units text that the full group adds.
            _RoundingConverter = new RoundingConverter( ValueRounding );
            _ValueConverterGroup.Add( _RoundingConverter );
            _ValueConverterGroup.Add( new UnitsDecoratorConverter( ValueUnitsDecorator ) );

            //Force the current value
            _CurrentValue = Value;
            // Any text set before load went through a group that had no converters yet, so the
            // text is rebuilt here now that they exist.
            UpdateTextValue();

            // Until this line runs, slider changes do not reach OnSliderValueChanged, so they
            // neither update Value nor raise ValueChanged.
            Slider.ValueChanged += OnSliderValueChanged;

            _IsLoaded = true;
        }
    }

    /// <summary>
    /// The text tracks every slider move. Value is held back only while a drag is in progress and
    /// CanChangeValueOnDrag is false. For example, dragging to 5.5 in that mode shows 5.5 in the
    /// box, while Value keeps its old number until OnSliderDragCompleted commits it.
    /// </summary>
    private void OnSliderValueChanged( object d, RoutedPropertyChangedEventArgs<double> e )
    {
        _CurrentValue = e.NewValue;
        UpdateTextValue();

        if ( _IsDraggingSlider && !CanChangeValueOnDrag )
        {
            return;
        }

        UpdateValueFromText();
    }

    private void UpdateValueFromText()
    {
        // The value is captured first because setting Value below runs the property callback,
        // which overwrites _CurrentValue.
        double currentValue = _CurrentValue;

        // _RoundingConverter is null before the first load. A null converter, or a result that is
        // not a double, leaves Value unchanged and raises no event.
        double? newValue = _RoundingConverter?.Convert( currentValue, null, null, null ) as double?;

        if ( newValue != null )
        {
            // This runs the Value callback, which pushes the rounded number back into the slider
            // and text with the slider handler detached, so this method does not run again.
            Value = newValue.Value;
            ValueChanged?.Invoke( this, new RoutedPropertyChangedEventArgs<double>( 0, currentValue ) );
        }
    }

    private void UpdateTextValue()
    {
        // The text is display only. It is always rebuilt from _CurrentValue, so edits typed into
        // the box are lost unless Enter commits them.
        TextBox.Text = _ValueConverterGroup.Convert( _CurrentValue, typeof( double ), null, null )?.ToString();
    }

    #endregion

    #region Dependency Properties

    /// <summary>
    /// IsDragging dependency property.
    /// </summary>
    public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register( nameof( IsDragging ),
        typeof( bool ),
        typeof( LabeledToolbarSlider ),
        new PropertyMetadata( false ) );

    /// <summary>
    /// CanChangeValueOnDrag dependency property.
    /// </summary>
    public static readonly DependencyProperty CanChangeValueOnDragProperty =
        DependencyProperty.Register( nameof( CanChangeValueOnDrag ),
            typeof( bool ),
            typeof( LabeledToolbarSlider ),
            new PropertyMetadata( true ) );

    /// <summary>
    /// Label dependency property.
    /// </summary>
    public static readonly DependencyProperty LabelProperty =
        DependencyProperty.Register( nameof( Label ), typeof( string ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// Value dependency property.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register( nameof( Value ),
        typeof( double ),
        typeof( LabeledToolbarSlider ),
        new FrameworkPropertyMetadata( ( d, e ) =>
        {
            // BindsTwoWayByDefault lets a binding on Value write the rounded slider value back to
            // its source without an explicit Mode. The handler is removed before Slider.Value is
            // set, so an external change does not run OnSliderValueChanged and raise ValueChanged.
            // Removing a handler that was never added, as happens before load, does nothing.
            LabeledToolbarSlider _this = ( LabeledToolbarSlider )d;

            _this.Slider.ValueChanged -= _this.OnSliderValueChanged;

            double newValue = ( double )e.NewValue;
            _this._CurrentValue = newValue;
            _this.Slider.Value = newValue;

            _this.UpdateTextValue();

            // Reattaching waits until the control has loaded; before that, UIElementLoaded
            // subscribes the handler the first time.
            if ( _this._IsLoaded )
            {
                _this.Slider.ValueChanged += _this.OnSliderValueChanged;
            }
        } ) { BindsTwoWayByDefault = true } );

    /// <summary>
    /// ValueRounding dependency property.
    /// </summary>
    public static readonly DependencyProperty ValueRoundingProperty =
        DependencyProperty.Register( nameof( ValueRounding ), typeof( int ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// ValueUnitsDecorator dependency property.
    /// </summary>
    public static readonly DependencyProperty ValueUnitsDecoratorProperty =
        DependencyProperty.Register( nameof( ValueUnitsDecorator ), typeof( string ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderBackground dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderBackgroundProperty =
        DependencyProperty.Register( nameof( SliderBackground ), typeof( Brush ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderTrackLeftPartColor dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderTrackLeftPartColorProperty =
        DependencyProperty.Register( nameof( SliderTrackLeftPartColor ),
            typeof( Brush ),
            typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderTrackRightPartColor dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderTrackRightPartColorProperty =
        DependencyProperty.Register( nameof( SliderTrackRightPartColor ),
            typeof( Brush ),
            typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderWholeTrackBackgroundColor dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderWholeTrackBackgroundColorProperty =
        DependencyProperty.Register( nameof( SliderWholeTrackBackgroundColor ),
            typeof( Brush ),
            typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderWholeTrackForegroundColor dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderWholeTrackForegroundColorProperty =
        DependencyProperty.Register( nameof( SliderWholeTrackForegroundColor ),
            typeof( Brush ),
            typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderMinimum dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderMinimumProperty =
        DependencyProperty.Register( nameof( SliderMinimum ), typeof( double ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderMaximum dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderMaximumProperty =
        DependencyProperty.Register( nameof( SliderMaximum ), typeof( double ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// TickFrequency dependency property.
    /// </summary>
    public static readonly DependencyProperty TickFrequencyProperty =
        DependencyProperty.Register( nameof( TickFrequency ), typeof( double ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// IsSnapToTickEnabled dependency property.
    /// </summary>
    public static readonly DependencyProperty IsSnapToTickEnabledProperty =
        DependencyProperty.Register( nameof( IsSnapToTickEnabled ), typeof( bool ), typeof( LabeledToolbarSlider ) );

    /// <summary>
    /// SliderDefaultValue dependency property.
    /// </summary>
    public static readonly DependencyProperty SliderDefaultValueProperty = DependencyProperty.Register(
        nameof( SliderDefaultValue ),
        typeof( double ),
        typeof( LabeledToolbarSlider ) );

    #endregion

    #region Public Properties

    /// <summary>
    /// Determines whether or not the value should be updated on drag.
    /// </summary>
    public bool CanChangeValueOnDrag
    {
        // When false, slider drags only change the text, and OnSliderDragCompleted commits the
        // final position.
        get => ( bool )GetValue( CanChangeValueOnDragProperty );
        set => SetValue( CanChangeValueOnDragProperty, value );
    }

    /// <summary>
    /// Label.
    /// </summary>
    public string Label
    {
        get => ( string )GetValue( LabelProperty );
        set => SetValue( LabelProperty, value );
    }

    /// <summary>
    /// Value.
    /// </summary>
    public double Value
    {
        get => ( double )GetValue( ValueProperty );
        set => SetValue( ValueProperty, value );
    }

    /// <summary>
    /// ValueRounding.
    /// </summary>
    public int ValueRounding
    {
        // Read once, when the rounding converter is built on the first load, so later changes have
        // no effect on the converter already built.
        get => ( int )GetValue( ValueRoundingProperty );
        set => SetValue( ValueRoundingProperty, value );
    }

    /// <summary>
    /// ValueUnitsDecorator.
    /// </summary>
    public string ValueUnitsDecorator
    {
        // Like ValueRounding, this is passed to the units converter only on the first load.
        get => ( string )GetValue( ValueUnitsDecoratorProperty );
        set => SetValue( ValueUnitsDecoratorProperty, value );
    }

    /// <summary>
    /// Determines whether or not the slider is currently in the dragging process.
    /// </summary>
    public bool IsDragging
    {
        // This mirrors _IsDraggingSlider for outside bindings. The drag logic here reads only the
        // private field, so setting this property from outside does not change how values are
        // committed.
        get => ( bool )GetValue( IsDraggingProperty );
        set => SetValue( IsDraggingProperty, value );
    }

    /// <summary>
    /// SliderBackground.
    /// </summary>
    public Brush SliderBackground
    {
        get => ( Brush )GetValue( SliderBackgroundProperty );
        set => SetValue( SliderBackgroundProperty, value );
    }

    /// <summary>
    /// SliderTrackLeftPartColor.
    /// </summary>
    public Brush SliderTrackLeftPartColor
    {
        get => ( Brush )GetValue( SliderTrackLeftPartColorProperty );
        set => SetValue( SliderTrackLeftPartColorProperty, value );
    }

    /// <summary>
    /// SliderTrackRightPartColor.
    /// </summary>
    public Brush SliderTrackRightPartColor
    {
        get => ( Brush )GetValue( SliderTrackRightPartColorProperty );
        set => SetValue( SliderTrackRightPartColorProperty, value );
    }

    /// <summary>
    /// SliderWholeTrackBackgroundColor.
    /// </summary>
    public Brush SliderWholeTrackBackgroundColor
    {
        get => ( Brush )GetValue( SliderWholeTrackBackgroundColorProperty );
        set => SetValue( SliderWholeTrackBackgroundColorProperty, value );
    }

    /// <summary>
    /// SliderWholeTrackForegroundColor.
    /// </summary>
    public Brush SliderWholeTrackForegroundColor
    {
        get => ( Brush )GetValue( SliderWholeTrackForegroundColorProperty );
        set => SetValue( SliderWholeTrackForegroundColorProperty, value );
    }

    /// <summary>
    /// SliderMinimum.
    /// </summary>
    public double SliderMinimum
    {
        // No change callback is registered here, so this code does not limit Value or the slider
        // to this range.
        get => ( double )GetValue( SliderMinimumProperty );
        set => SetValue( SliderMinimumProperty, value );
    }

    /// <summary>
    /// SliderMaximum.
    /// </summary>
    public double SliderMaximum
    {
        get => ( double )GetValue( SliderMaximumProperty );
        set => SetValue( SliderMaximumProperty, value );
    }

    /// <summary>
    /// TickFrequency.
    /// </summary>
    public double TickFrequency
    {
        get => ( double )GetValue( TickFrequencyProperty );
        set => SetValue( TickFrequencyProperty, value );
    }

    /// <summary>
    /// IsSnapToTickEnabled.
    /// </summary>
    public bool IsSnapToTickEnabled
    {
        get => ( bool )GetValue( IsSnapToTickEnabledProperty );
        set => SetValue( IsSnapToTickEnabledProperty, value );
    }

    /// <summary>
    /// SliderDefaultValue.
    /// </summary>
    public double SliderDefaultValue
    {
        get => ( double )GetValue( SliderDefaultValueProperty );
        set => SetValue( SliderDefaultValueProperty, value );
    }

    #endregion

    #region Private methods
    /// <summary>
    /// Keys other than Enter leave the text untouched, so the box can be edited freely until Enter
    /// is pressed.
    /// </summary>
    private void OnTextBoxKeyDown( object d, KeyEventArgs e )
    {
        if ( e.Key != Key.Enter )
        {
            return;
        }

        // ConvertBack must yield a string that double.TryParse, using the current culture, can
        // read. For example, input such as "abc" fails, and UpdateTextValue restores the text
        // shown for _CurrentValue.
        if ( _ValueConverterGroup.ConvertBack( TextBox.Text, null, null, null ) is string valueText &&
             double.TryParse( valueText, out double typedValue ) )
        {
            // Setting the slider rather than Value routes the number through OnSliderValueChanged,
            // which rounds it, updates the text, sets Value and raises ValueChanged. Before load
            // that handler is not subscribed, so only the slider moves.
            Slider.Value = typedValue;
        }
        else
        {
            UpdateTextValue();
        }

        ( ( FrameworkElement )d ).MoveFocus( new TraversalRequest( FocusNavigationDirection.Next ) );
    }

    /// <summary>
    /// The private flag gates OnSliderValueChanged, and the property exposes the same state to
    /// bindings.
    /// </summary>
    private void OnSliderDragStarted( object d, DragStartedEventArgs e )
    {
        _IsDraggingSlider = true;
        IsDragging        = true;
    }

    /// <summary>
    /// Value is committed here only when updates were held back during the drag. Otherwise Value
    /// has already followed each slider move.
    /// </summary>
    private void OnSliderDragCompleted( object d, DragCompletedEventArgs e )
    {
        if ( !CanChangeValueOnDrag )
        {
            UpdateValueFromText();
        }

        _IsDraggingSlider = false;
        IsDragging        = false;
    }
    #endregion

    #region Fields
    /// <summary>
    /// The group is empty until the first load adds the rounding converter and then the units
    /// converter.
    /// </summary>
    private readonly ValueConverterGroup _ValueConverterGroup = new();
    /// <summary>
    /// Set once at the end of UIElementLoaded. The Value callback also checks it before
    /// re-subscribing the slider handler.
    /// </summary>
    private bool _IsLoaded;
    /// <summary>
    /// Kept apart from IsDragging so that outside writes to that property cannot change when values
    /// are committed.
    /// </summary>
    private bool _IsDraggingSlider;
    private RoundingConverter? _RoundingConverter;
    /// <summary>
    /// The last number taken from the slider or from Value. It is the only source for the text
    /// shown and for the value that UpdateValueFromText commits.
    /// </summary>
    private double _CurrentValue;
    #endregion
}
