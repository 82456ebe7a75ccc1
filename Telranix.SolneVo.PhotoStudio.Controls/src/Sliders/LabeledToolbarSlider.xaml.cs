/*
 * Pairs a slider with an editable text box that shows its value, and keeps both in step with a
 * two-way bindable Value. Slider moves go through Slider_OnValueChanged into the cached
 * _valueSlider and the text box. Unless a drag is held back, they also go into a rounded Value and
 * the ValueChanged event. External Value changes flow the other way through OnValueChanged, which
 * detaches the slider handler while it writes so the change is not echoed back. The converter
 * chain and the slider handler are set up only on the first Loaded event. Typed text goes back
 * through the same chain on Enter or Tab.
 */
#nullable enable
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.Sliders
{
    public partial class LabeledToolbarSlider : UserControl
    {
        public LabeledToolbarSlider()
        {
            // Created before InitializeComponent so it exists if a Value change made while the
            // XAML loads reaches UpdateTextBox through OnValueChanged.
            _converter = new Converters.ValueConverterGroup();
            InitializeComponent();
        }

        #region LOGIC

        /// <summary>
        /// Raised after a slider move has been written to Value. NewValue is the slider value
        /// before rounding, and OldValue is always 0.
        /// </summary>
        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        /// <summary>
        /// Chain used both ways: slider value to display text, and typed text back to a number. It
        /// holds the rounding, formatting and units converters added on first load.
        /// </summary>
        private readonly Converters.ValueConverterGroup _converter;
        /// <summary>
        /// Also used on its own to round slider values before they reach Value. It stays null until
        /// the first Loaded event, and UpdateValueFromSlider does nothing while it is null.
        /// </summary>
        private Converters.RoundingConverter? _doubleRoundingConverter;
        private IValueConverter? _doubleFormattingConverter;
        /// <summary>
        /// Guards the one-time setup in the Loaded handler. OnValueChanged also checks it, so it
        /// does not attach the slider handler before that setup has done so.
        /// </summary>
        private bool _isInitialized;

        private void LabeledToolbarSlider_OnLoaded(object d, RoutedEventArgs e)
        {
            if (!_isInitialized)
            {
                // The rounding, format and units settings are copied into the converters here,
                // once. Changing those properties after the first load does not change the
                // displayed text.
                _doubleRoundingConverter = new Converters.RoundingConverter(ValueRounding);
                _doubleFormattingConverter = new Converters.NumericFormattingConverter(ValueNumericFormatting);
                _converter.Add(_doubleRoundingConverter);
                _converter.Add(_doubleFormattingConverter);
                _converter.Add(new Converters.UnitsDecoratorConverter(ValueUnitsDecorator));
                
                // Seeds the cache from the current Value so the first text shown matches it rather
                // than 0.
                _valueSlider = Value;

                UpdateTextBox();

                // Attached only now, so slider changes before the first load are never pushed into
                // Value.
                Slider.ValueChanged += Slider_OnValueChanged;

                _isInitialized = true;
            }
        }

        private void Slider_OnValueChanged(object d, RoutedPropertyChangedEventArgs<double> e)
        {
            // The text box always tracks the live slider position, even when the Value update
            // below is skipped.
            _valueSlider = e.NewValue;

            UpdateTextBox();

            // With CanChangeValueOnDrag false, Value and ValueChanged wait until
            // UserControl_DragCompleted commits the final position once.
            if (_isDragging && !CanChangeValueOnDrag)
            {
                return;
            }

            UpdateValueFromSlider();
        }

        private void UpdateValueFromSlider()
        {
            var newValue = _valueSlider;
            // Rounds the cached slider value. The result is null before the first load, because
            // the rounding converter does not exist yet.
            var roundedValue = _doubleRoundingConverter?.Convert(newValue, default, default, default)!;
            if (roundedValue != default)
            {
                // Setting Value runs OnValueChanged, which moves the slider to the rounded value
                // with its handler detached. If the rounded value equals the current Value, WPF
                // raises no property change and the slider keeps its unrounded position, but
                // ValueChanged below still fires.
                Value = (double)roundedValue!;
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(default, newValue));
            }
        }

        /// <summary>
        /// Renders _valueSlider through the full converter chain. If the chain returns null, the
        /// text becomes null.
        /// </summary>
        private void UpdateTextBox()
        {
            // ReSharper disable once PossibleNullReferenceException CA1062
            TextBox.Text = _converter.Convert(_valueSlider, typeof(double), default, default)?.ToString();
        }

        #endregion

        #region UI DEPENDENCY PROPERTIES
        
        public bool CanChangeValueOnDrag
        {
            get => (bool)GetValue(CanChangeValueOnDragProperty);
            set => SetValue(CanChangeValueOnDragProperty, value);
        }

        public bool IsDragging
        {
            get => (bool)GetValue(IsDraggingProperty);
            set => SetValue(IsDraggingProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
        
        public int ValueRounding
        {
            get => (int)GetValue(ValueRoundingProperty);
            set => SetValue(ValueRoundingProperty, value);
        }

        public string ValueNumericFormatting
        {
            get => (string)GetValue(ValueNumericFormattingProperty);
            set => SetValue(ValueNumericFormattingProperty, value);
        }

        public string ValueUnitsDecorator
        {
            get => (string)GetValue(ValueUnitsDecoratorProperty);
            set => SetValue(ValueUnitsDecoratorProperty, value);
        }
        
        public Brush? SliderBackground
        {
            get => (Brush?)GetValue(SliderBackgroundProperty);
            set => SetValue(SliderBackgroundProperty, value);
        }

        public Brush? SliderTrackLeftPartColor
        {
            get => (Brush?)GetValue(SliderTrackLeftPartColorProperty);
            set => SetValue(SliderTrackLeftPartColorProperty, value);
        }
        
        public Brush? SliderTrackRightPartColor
        {
            get => (Brush?)GetValue(SliderTrackRightPartColorProperty);
            set => SetValue(SliderTrackRightPartColorProperty, value);
        }

        public Brush? SliderWholeTrackBackgroundColor
        {
            get => (Brush?)GetValue(SliderWholeTrackBackgroundColorProperty);
            set => SetValue(SliderWholeTrackBackgroundColorProperty, value);
        }
        
        public Brush? SliderWholeTrackForegroundColor
        {
            get => (Brush?)GetValue(SliderWholeTrackForegroundColorProperty);
            set => SetValue(SliderWholeTrackForegroundColorProperty, value);
        }

        public double SliderMinimum
        {
            get => (double)GetValue(SliderMinimumProperty);
            set => SetValue(SliderMinimumProperty, value);
        }

        public double SliderMaximum
        {
            get => (double)GetValue(SliderMaximumProperty);
            set => SetValue(SliderMaximumProperty, value);
        }
        
        public double TickFrequency
        {
            get => (double)GetValue(TickFrequencyProperty);
            set => SetValue(TickFrequencyProperty, value);
        }
        
        public bool IsSnapToTickEnabled
        {
            get => (bool)GetValue(IsSnapToTickEnabledProperty);
            set => SetValue(IsSnapToTickEnabledProperty, value);
        }
        
        public double SliderDefaultValue
        {
            get => (double)GetValue(SliderDefaultValueProperty);
            set => SetValue(SliderDefaultValueProperty, value);
        }

        public Visibility LabelVisibility
        {
            get => (Visibility)GetValue(LabelVisibilityProperty);
            set => SetValue(LabelVisibilityProperty, value);
        }
        
        public LabelPlacement ValueBoxPlacement
        {
            get => (LabelPlacement)GetValue(ValueBoxPlacementProperty);
            set => SetValue(ValueBoxPlacementProperty, value);
        }

        public static readonly DependencyProperty CanChangeValueOnDragProperty = DependencyProperty.Register("CanChangeValueOnDrag", typeof(bool), typeof(LabeledToolbarSlider), new PropertyMetadata(true));
        public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.Register("IsDragging", typeof(bool), typeof(LabeledToolbarSlider), new PropertyMetadata(false));
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(LabeledToolbarSlider));
        /// <summary>
        /// Two-way by default, so a plain binding on Value also receives slider moves.
        /// OnValueChanged handles changes coming from outside.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(LabeledToolbarSlider), new FrameworkPropertyMetadata(OnValueChanged) { BindsTwoWayByDefault = true });
        public static readonly DependencyProperty ValueRoundingProperty = DependencyProperty.Register("ValueRounding", typeof(int), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty ValueNumericFormattingProperty = DependencyProperty.Register("ValueNumericFormatting", typeof(string), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty ValueUnitsDecoratorProperty = DependencyProperty.Register("ValueUnitsDecorator", typeof(string), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty SliderBackgroundProperty = DependencyProperty.Register("SliderBackground", typeof(Brush), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty SliderTrackLeftPartColorProperty = DependencyProperty.Register("SliderTrackLeftPartColor", typeof(Brush), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty SliderTrackRightPartColorProperty = DependencyProperty.Register("SliderTrackRightPartColor", typeof(Brush), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty SliderWholeTrackBackgroundColorProperty = DependencyProperty.Register("SliderWholeTrackBackgroundColor", typeof(Brush), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty SliderWholeTrackForegroundColorProperty = DependencyProperty.Register("SliderWholeTrackForegroundColor", typeof(Brush), typeof(LabeledToolbarSlider));
        /// <summary>
        /// Defaults give a range of -1 to 1 with one tick per unit.
        /// </summary>
        public static readonly DependencyProperty SliderMinimumProperty = DependencyProperty.Register("SliderMinimum", typeof(double), typeof(LabeledToolbarSlider), new PropertyMetadata((double)-1));
        public static readonly DependencyProperty SliderMaximumProperty = DependencyProperty.Register("SliderMaximum", typeof(double), typeof(LabeledToolbarSlider), new PropertyMetadata((double)1));
        public static readonly DependencyProperty TickFrequencyProperty = DependencyProperty.Register("TickFrequency", typeof(double), typeof(LabeledToolbarSlider), new PropertyMetadata((double)1));
        public static readonly DependencyProperty IsSnapToTickEnabledProperty = DependencyProperty.Register("IsSnapToTickEnabled", typeof(bool), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty SliderDefaultValueProperty = DependencyProperty.Register("SliderDefaultValue", typeof(double), typeof(LabeledToolbarSlider));
        public static readonly DependencyProperty LabelVisibilityProperty = DependencyProperty.Register("LabelVisibility", typeof(Visibility), typeof(LabeledToolbarSlider));
        /// <summary>
        /// The callback runs only when the value actually changes, so the default TopRight layout
        /// comes from the XAML, not from this switch.
        /// </summary>
        public static readonly DependencyProperty ValueBoxPlacementProperty = DependencyProperty.Register("ValueBoxPlacement", typeof(LabelPlacement), typeof(LabeledToolbarSlider), new PropertyMetadata(LabelPlacement.TopRight, (d, e) =>
        {
            var _this = (LabeledToolbarSlider)d;
            switch ((LabelPlacement)e.NewValue)
            {
                case LabelPlacement.TopRight:
                    // TopRight puts the text box in row 0, column 1, above the slider's row; Right
                    // moves it to row 1 beside the slider. In both cases the slider spans one
                    // column. Values other than these two leave the layout unchanged.
                    Grid.SetRow(_this.TextBox, 0);
                    Grid.SetColumn(_this.TextBox, 1);
                    Grid.SetColumnSpan(_this.Slider, 1);
                    break;
                case LabelPlacement.Right:
                    Grid.SetRow(_this.TextBox, 1);
                    Grid.SetColumn(_this.TextBox, 1);
                    Grid.SetColumnSpan(_this.Slider, 1);
                    break;
            }
        }));

        /// <summary>
        /// Updates when Value is changed.
        /// Enables two way binding.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var _this = (LabeledToolbarSlider)d;

            // Remove handler to catch only external change, without triggering ValueChanged event
            _this.Slider.ValueChanged -= _this.Slider_OnValueChanged;

            var newValue = (double)e.NewValue;
            // The cache keeps the value as given, while the slider itself clamps to its Minimum
            // and Maximum. The text therefore shows the unclamped value.
            _this._valueSlider = newValue;

            _this.Slider.Value = newValue;
            _this.UpdateTextBox();

            // Enable event
            if (_this._isInitialized) _this.Slider.ValueChanged += _this.Slider_OnValueChanged;
        }

        #endregion

        #region UI EVENTS

        /// <summary>
        /// Internal drag flag read by Slider_OnValueChanged. The IsDragging property mirrors it for
        /// bindings.
        /// </summary>
        private bool _isDragging;

        /// <summary>
        /// Last slider or external value. It is shared by UpdateTextBox, UpdateValueFromSlider and
        /// OnValueChanged.
        /// </summary>
        private double _valueSlider;

        #endregion

        /// <summary>
        /// Update data while pressing Enter or Tab
        /// </summary>
        private void TextBox_OnKeyDown(object d, KeyEventArgs e)
        {
            if (e.Key is Key.Enter or Key.Tab)
            {
                // Parses the typed text back through the converter chain. A null result means the
                // text could not be turned into a value.
                var newData = _converter.ConvertBack(TextBox.Text, default, default, default);
                if (newData != default)
                {
                    // Goes through the slider so the usual path applies: after the first load,
                    // Slider_OnValueChanged reformats the text, rounds into Value and raises
                    // ValueChanged.
                    Slider.Value = (double)newData;
                }
                else
                {
                    // Throws away unusable input by restoring the text from the cached value.
                    UpdateTextBox();
                }

                ((FrameworkElement)d).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        private void UserControl_DragStarted(object d, DragStartedEventArgs e)
        {
            _isDragging = true;
            IsDragging = true;
        }

        private void UserControl_DragCompleted(object d, DragCompletedEventArgs e)
        {
            if (!CanChangeValueOnDrag)
            {
                // Commits the position the slider was released at once, since the moves during the
                // drag were held back.
                UpdateValueFromSlider();
            }
            
            _isDragging = false;
            IsDragging = false;
        }
    }
}
