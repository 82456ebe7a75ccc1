/*
 * Holds an int Value, shown in _textBox and kept between MinValue and MaxValue. Each text change
 * is parsed, clamped, and then written to both Value and the text. Text that does not parse is
 * replaced with the last accepted text, which is saved before each input.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Interaction logic for NumericStepper.xaml
    /// </summary>
    public partial class NumericStepper : UserControl
    {
        /// <summary>
        /// The change callback copies every new Value, including one from a binding, into _textBox
        /// as text.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof (int), typeof (NumericStepper), new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((NumericStepper) d)._textBox.Text = e.NewValue.ToString()));
        /// <summary>
        /// The range defaults to the whole int range, so nothing is clamped until MinValue or
        /// MaxValue is set.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(nameof(MinValue), typeof (int), typeof (NumericStepper), new PropertyMetadata(int.MinValue));
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(nameof(MaxValue), typeof (int), typeof (NumericStepper), new PropertyMetadata(int.MaxValue));
        public static readonly DependencyProperty DecreaseCommandProperty = DependencyProperty.Register("DecreaseCommand", typeof (ICommand), typeof (NumericStepper));
        public static readonly DependencyProperty IncreaseCommandProperty = DependencyProperty.Register("IncreaseCommand", typeof (ICommand), typeof (NumericStepper));

        /// <summary>
        /// The last text known to be acceptable, used to undo a change that does not parse.
        /// </summary>
        private string _prevTextboxText;

        static NumericStepper()
        {
            // Changes the default MinWidth and Height for this type only; values set on an
            // instance still take precedence.
            MinWidthProperty.OverrideMetadata(typeof (NumericStepper), new FrameworkPropertyMetadata(148.0));
            HeightProperty.OverrideMetadata(typeof (NumericStepper), new FrameworkPropertyMetadata(40.0));
        }

        public NumericStepper()
        {
            InitializeComponent();
        }

        public int Value
        {
            get { return (int) GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int MinValue
        {
            get { return (int) GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public int MaxValue
        {
            get { return (int) GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public ICommand DecreaseCommand
        {
            get { return (ICommand) GetValue(DecreaseCommandProperty); }
            set { SetValue(DecreaseCommandProperty, value); }
        }

        public ICommand IncreaseCommand
        {
            get { return (ICommand) GetValue(IncreaseCommandProperty); }
            set { SetValue(IncreaseCommandProperty, value); }
        }

        private void TextBox_PreviewInput(object d, TextCompositionEventArgs e)
        {
            // Saves the text as it was before the typed input is applied, so TextChanged can
            // restore it.
            _prevTextboxText = ((TextBox) e.Source).Text;
        }

        private void TextChanged(object d, TextChangedEventArgs e)
        {
            var textbox = (TextBox) e.Source;

            if (int.TryParse(textbox.Text, out var value))
            {
                // value not in value range
                if (value > MaxValue)
                {
                    // With MinValue 0 and MaxValue 100, typing 250 gives 100 and -5 gives 0.
                    // MaxValue is applied first, so if MinValue exceeds MaxValue the result is
                    // MinValue.
                    value = MaxValue;
                }
                if (value < MinValue)
                {
                    value = MinValue;
                }

                // The clamped value becomes the restore point for the next rejected change.
                _prevTextboxText = value.ToString();

                // update numericstepper value with new text
                Value = value;

                // set textbox text to value of numericstepper to format text
                _textBox.Text = value.ToString();
            }

            // restore last text value prevent user from changing by mistake
            else
            {
                // Text such as "12a", or an empty box, does not parse. The box reverts and the
                // caret moves back one place, so typing a letter after "12" restores "12" with the
                // caret at 2.
                var selectionStart = textbox.CaretIndex;

                textbox.Text = _prevTextboxText;


                textbox.CaretIndex = selectionStart > 0 ? selectionStart - 1 : 0;
            }
        }
    }
}
