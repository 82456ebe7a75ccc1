/*
 * Edits a double through a templated text box. Value is the stored number: each change of it
 * reformats the text and raises ValueChanged. Typed text is parsed only on Enter or when the text
 * box loses keyboard focus, then clamped into Minimum..Maximum and written to Value; Up and Down
 * step by SmallChange, PageUp and PageDown by LargeChange. OnApplyTemplate must find PART_TextBox
 * before typing or keys have any effect.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A text box for numbers: text typed into PART_TextBox is parsed through
    /// <see cref="NumberFormatter"/> when Enter is pressed or focus leaves, clamped to
    /// Minimum..Maximum and stored in <see cref="Value"/>; the arrow and page keys step the value.
    /// </summary>
    [TemplatePart(Name = "PART_TextBox", Type = typeof(TextBox))]
    public class NumberBox : Control
    {
        /// <summary>
        /// NaN is the empty value: it formats as empty text, and stepping does nothing while it
        /// holds. Bindings to Value are two-way unless a binding says otherwise.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(double), typeof(NumberBox),
            new FrameworkPropertyMetadata(double.NaN, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// The defaults span every finite double, so clamping changes nothing until a range is set.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(double), typeof(NumberBox), new PropertyMetadata(-double.MaxValue));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(double), typeof(NumberBox), new PropertyMetadata(double.MaxValue));

        public static readonly DependencyProperty SmallChangeProperty = DependencyProperty.Register(
            nameof(SmallChange), typeof(double), typeof(NumberBox), new PropertyMetadata(1.0));

        public static readonly DependencyProperty LargeChangeProperty = DependencyProperty.Register(
            nameof(LargeChange), typeof(double), typeof(NumberBox), new PropertyMetadata(10.0));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(NumberBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
            nameof(Header), typeof(object), typeof(NumberBox), new PropertyMetadata(null));

        public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
            nameof(PlaceholderText), typeof(string), typeof(NumberBox), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(IconElement), typeof(NumberBox), new PropertyMetadata(null));

        public static readonly DependencyProperty NumberFormatterProperty = DependencyProperty.Register(
            nameof(NumberFormatter), typeof(INumberFormatter), typeof(NumberBox), new PropertyMetadata(null, OnFormatChanged));

        public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register(
            nameof(Precision), typeof(int), typeof(NumberBox), new PropertyMetadata(2, OnFormatChanged));

        public static readonly DependencyProperty SpinButtonPlacementModeProperty = DependencyProperty.Register(
            nameof(SpinButtonPlacementMode), typeof(NumberBoxSpinButtonPlacementMode), typeof(NumberBox), new PropertyMetadata(NumberBoxSpinButtonPlacementMode.Hidden));

        public static readonly DependencyProperty ValidationModeProperty = DependencyProperty.Register(
            nameof(ValidationMode), typeof(NumberBoxValidationMode), typeof(NumberBox), new PropertyMetadata(NumberBoxValidationMode.InvalidInputOverwritten));

        /// <summary>
        /// Bubbles from the NumberBox with the old and new value each time the Value property
        /// changes.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<double>), typeof(NumberBox));

        /// <summary>
        /// Template text box, or null when the template lacks PART_TextBox; each method here that
        /// uses it checks for null first.
        /// </summary>
        private TextBox _textBox;

        static NumberBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumberBox), new FrameworkPropertyMetadata(typeof(NumberBox)));
        }

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }

        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }

        public double SmallChange { get => (double)GetValue(SmallChangeProperty); set => SetValue(SmallChangeProperty, value); }

        public double LargeChange { get => (double)GetValue(LargeChangeProperty); set => SetValue(LargeChangeProperty, value); }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        public string PlaceholderText { get => (string)GetValue(PlaceholderTextProperty); set => SetValue(PlaceholderTextProperty, value); }

        public IconElement Icon { get => (IconElement)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        public INumberFormatter NumberFormatter { get => (INumberFormatter)GetValue(NumberFormatterProperty); set => SetValue(NumberFormatterProperty, value); }

        public int Precision { get => (int)GetValue(PrecisionProperty); set => SetValue(PrecisionProperty, value); }

        public NumberBoxSpinButtonPlacementMode SpinButtonPlacementMode { get => (NumberBoxSpinButtonPlacementMode)GetValue(SpinButtonPlacementModeProperty); set => SetValue(SpinButtonPlacementModeProperty, value); }

        public NumberBoxValidationMode ValidationMode { get => (NumberBoxValidationMode)GetValue(ValidationModeProperty); set => SetValue(ValidationModeProperty, value); }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        public override void OnApplyTemplate()
        {
            // Handlers come off the old text box before re-templating, so a replaced template no
            // longer commits into this control.
            if (_textBox != null)
            {
                _textBox.LostKeyboardFocus -= OnTextBoxLostKeyboardFocus;
                _textBox.PreviewKeyDown -= OnTextBoxPreviewKeyDown;
            }
            base.OnApplyTemplate();
            _textBox = GetTemplateChild("PART_TextBox") as TextBox;
            if (_textBox != null)
            {
                _textBox.LostKeyboardFocus += OnTextBoxLostKeyboardFocus;
                _textBox.PreviewKeyDown += OnTextBoxPreviewKeyDown;
            }
            // Fills the new text box with the current value, since no value change will do it.
            UpdateText();
        }

        /// <summary>
        /// Runs on each change of Value, whether from code, a binding, a commit or a step, so the
        /// text shown follows the value.
        /// </summary>
        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (NumberBox)d;
            box.UpdateText();
            box.RaiseEvent(new RoutedPropertyChangedEventArgs<double>((double)e.OldValue, (double)e.NewValue, ValueChangedEvent));
        }

        private static void OnFormatChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumberBox)d).UpdateText();
        }

        /// <summary>
        /// Order of choice: NaN gives empty text; a formatter built for NumberBox also gets
        /// Precision; any other formatter is used as is, without Precision; with none, the value is
        /// rounded to Precision places in the current culture, e.g. 3.14159 with Precision 2 shows
        /// as 3.14 where the decimal mark is a period.
        /// </summary>
        private string Format(double value)
        {
            if (double.IsNaN(value))
            {
                return string.Empty;
            }
            INumberFormatter formatter = NumberFormatter;
            if (formatter is INumberFormatterForNumberBox boxFormatter)
            {
                return boxFormatter.FormatDoubleForNumberBox(value, Precision);
            }
            if (formatter != null)
            {
                return formatter.FormatDouble(value);
            }
            return Math.Round(value, Precision).ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// This class writes Text only here, from the value; typed text reaches the Text property
        /// only after a commit passes through Value.
        /// </summary>
        private void UpdateText()
        {
            Text = Format(Value);
            if (_textBox != null)
            {
                _textBox.Text = Text;
            }
        }

        private void CommitText()
        {
            if (_textBox == null)
            {
                return;
            }
            string text = _textBox.Text;
            double? parsed;
            // A formatter, when set, decides how text parses, empty text included; without one,
            // blank text counts as NaN and other text is read as a current-culture number, with
            // null for text that does not parse.
            if (NumberFormatter != null)
            {
                parsed = NumberFormatter.ParseDouble(text);
            }
            else if (string.IsNullOrWhiteSpace(text))
            {
                parsed = double.NaN;
            }
            else
            {
                parsed = double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out double result) ? result : null;
            }
            // Null and NaN both count as unreadable: Value keeps what it held, so clearing the box
            // does not clear the value.
            if (parsed.HasValue && !double.IsNaN(parsed.Value))
            {
                // Clamped: with Minimum 0 and Maximum 100, typing 150 stores 100.
                Value = Math.Max(Minimum, Math.Min(Maximum, parsed.Value));
            }
            else if (ValidationMode == NumberBoxValidationMode.InvalidInputOverwritten)
            {
                // Unreadable input is replaced by the current value.
                UpdateText();
                return;
            }
            // Needed when the clamped result equals the old Value: then no change callback runs,
            // and the box would keep showing 150 instead of 100.
            UpdateText();
        }

        private void Step(double change)
        {
            // With no value there is nothing to step from.
            if (double.IsNaN(Value))
            {
                return;
            }
            // Example: Value 95, LargeChange 10, Maximum 100: PageUp gives 100. Steps start from
            // the stored Value; uncommitted typed text is replaced when the step changes the
            // value.
            Value = Math.Max(Minimum, Math.Min(Maximum, Value + change));
        }

        private void OnTextBoxLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            CommitText();
        }

        /// <summary>
        /// Preview handling runs before the TextBox sees the key; marking it handled keeps the
        /// TextBox from also acting on these keys. Other keys pass through untouched.
        /// </summary>
        private void OnTextBoxPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    CommitText();
                    e.Handled = true;
                    break;
                case Key.Up:
                    Step(SmallChange);
                    e.Handled = true;
                    break;
                case Key.Down:
                    Step(-SmallChange);
                    e.Handled = true;
                    break;
                case Key.PageUp:
                    Step(LargeChange);
                    e.Handled = true;
                    break;
                case Key.PageDown:
                    Step(-LargeChange);
                    e.Handled = true;
                    break;
            }
        }
    }
}
