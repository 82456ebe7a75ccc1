/*
 * Edits a pixel size through two text boxes, WidthText and HeightText, that are backed by the
 * two-way Value property. Typing, pasting and key presses are filtered to whole numbers. Each text
 * change is parsed, checked against the minimum pixel sizes and against MaxScaleFactor times
 * OriginalSize, optionally turned into a pair by ImageLength, and written to Value, while IsValid
 * reports whether the last entry was accepted. Changes to Value flow back into both boxes through
 * UpdateImageSizes, and _textBoxLocked keeps the two directions from re-entering each other.
 * OriginalSize is taken from the Value assigned while the previous one was Empty, so the limits
 * rely on Value being set before the user types.
 */
using Telranix.SolneVo.Controls;
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Windows.Input;
using TextBox = Telranix.SolneVo.Controls.TextBox;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Interaction logic for ImageSizeBox.xaml
    /// </summary>
    public partial class ImageSizeBox : UserControl
    {
        /// <summary>
        /// Two-way by default, so edits made in the boxes reach the bound source; its change
        /// callback refreshes the text and can set OriginalSize.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value), typeof(Int32Size), typeof(ImageSizeBox), new FrameworkPropertyMetadata(Int32Size.Empty, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, new PropertyChangedCallback(OnValuePropertyChanged)));
        /// <summary>
        /// Cleared when typed text does not parse or exceeds the scale limit, and set when an entry
        /// is accepted; the lost-focus handlers take a false value as the cue to clamp and commit
        /// the text.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty = DependencyProperty.Register(nameof(IsValid), typeof(bool), typeof(ImageSizeBox), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty MinPixelWidthProperty = DependencyProperty.Register(nameof(MinPixelWidth), typeof(int), typeof(ImageSizeBox), new PropertyMetadata(1));
        /// <summary>
        /// Upper bound as a multiple of OriginalSize: with the default 2.0 and an original width of
        /// 4000, widths above 8000 are rejected while typing and clamped to 8000 on lost focus.
        /// </summary>
        public static readonly DependencyProperty MaxScaleFactorProperty = DependencyProperty.Register(nameof(MaxScaleFactor), typeof(float), typeof(ImageSizeBox), new PropertyMetadata(2.0f));
        public static readonly DependencyProperty MinPixelHeightProperty = DependencyProperty.Register(nameof(MinPixelHeight), typeof(int), typeof(ImageSizeBox), new PropertyMetadata(1));

        /// <summary>
        /// Reference size for the limits and for the derived dimension; it is set in
        /// OnValuePropertyChanged only when the previous Value was Empty, so later edits do not
        /// move it.
        /// </summary>
        public Int32Size OriginalSize = Int32Size.Empty;
        public static readonly DependencyProperty IsHomoteticProperty = DependencyProperty.Register(nameof(IsHomotetic), typeof(bool), typeof(ImageSizeBox), new PropertyMetadata(true));
        public static readonly DependencyProperty DontEnLargeProperty = DependencyProperty.Register("DontEnLarge", typeof (bool), typeof (ImageSizeBox), new PropertyMetadata(false));

        /// <summary>
        /// True while the control writes to the boxes itself or is handling a text change, so the
        /// TextChanged handlers skip those writes instead of parsing them as input.
        /// </summary>
        private bool _textBoxLocked;

        public ImageSizeBox()
        {
            InitializeComponent();

            // Pastes into either box go through OtherTextBoxPaste, which swaps in a trimmed
            // integer or drops the paste.
            DataObject.AddPastingHandler(WidthText, OtherTextBoxPaste);
            DataObject.AddPastingHandler(HeightText, OtherTextBoxPaste);
        }

        /// <summary>
        /// Reads the clipboard text and, if it parses as an integer after trimming, puts it in the
        /// sender box in place of its whole text; the event is marked handled whether or not
        /// anything was pasted.
        /// </summary>
        private void OnPaste (object d, ExecutedRoutedEventArgs e)
        {
            var textBox = d as TextBox;

            // read from clipboard!
            string clipboardText = Clipboard.GetText(TextDataFormat.Text);

            if (!string.IsNullOrEmpty(clipboardText))
            {
                // Trim text
                clipboardText = clipboardText.Trim();

                // Check if clipboard contains Integer value
                int value;
                if (Int32.TryParse(clipboardText, out value))
                {
                    textBox.Text = clipboardText;
                }
            }

            e.Handled = true;
        }

        public Int32Size Value
        {
            get { return (Int32Size)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)GetValue(IsValidProperty); }
            set { SetValue(IsValidProperty, value); }
        }

        public int MinPixelWidth
        {
            get { return (int) GetValue(MinPixelWidthProperty); }
            set { SetValue(MinPixelWidthProperty, value); }
        }
        public float MaxScaleFactor
        {
            get { return (float)GetValue(MaxScaleFactorProperty); }
            set { SetValue(MaxScaleFactorProperty, value); }
        }
        public int MinPixelHeight
        {
            get { return (int)GetValue(MinPixelHeightProperty); }
            set { SetValue(MinPixelHeightProperty, value); }
        }

        public bool IsHomotetic
        {
            get { return (bool) GetValue(IsHomoteticProperty); }
            set { SetValue(IsHomoteticProperty, value); }
        }
        public bool DontEnLarge
        {
            get { return (bool) GetValue(DontEnLargeProperty); }
            set { SetValue(DontEnLargeProperty, value); }
        }

        private static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var instance = (ImageSizeBox)d;
            // The Value that replaces Empty becomes the reference size: Empty to 4000x3000 sets
            // OriginalSize to 4000x3000, and a later change to 2000x1500 leaves it there.
            if ((Int32Size)e.OldValue == Int32Size.Empty)
            {
                instance.OriginalSize = (Int32Size)e.NewValue;
            }
            // The lock is held while both boxes are rewritten, so their TextChanged handlers do
            // not treat the new text as user input.
            instance._textBoxLocked = true;
            instance.UpdateImageSizes();

            // Handle the text update
            if (instance._textBoxLocked)
            {
                instance._textBoxLocked = false;
            }
        }

        public override void OnApplyTemplate()
        {
            // Both boxes share the digit filter but have their own change and lost-focus handlers,
            // each adjusting its own dimension.
            WidthText.TextChanged += OnWidthTextChanged;
            WidthText.PreviewTextInput += NumberValidationTextBox;
            WidthText.LostFocus += OnWidthTextBoxLostFocus;

            HeightText.TextChanged += OnHeightTextChanged;
            HeightText.PreviewTextInput += NumberValidationTextBox;
            HeightText.LostFocus += OnHeightTextBoxLostFocus;

            // KeyDown on the control receives keys from both boxes as they bubble up.
            KeyDown += OnUserControlKeyDown;

            base.OnApplyTemplate();
        }

        private void NumberValidationTextBox(object d, TextCompositionEventArgs e)
        {
            // Matches any run of non-digit characters, so input such as "a" or "-" is rejected
            // while "7" passes.
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text

            e.Handled = regex.IsMatch(e.Text);
        }


        // Numeric Validation
        private void OnWidthTextBoxLostFocus(object d, RoutedEventArgs e)
        {
            var textBox = d as TextBox;

            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                int value;
                // Commits only an entry that was rejected while typing. The width is clamped to
                // between 1 and OriginalSize.Width times MaxScaleFactor, so 9000 with a 4000
                // original and factor 2 becomes 8000; the height is kept.
                if (!IsValid && int.TryParse(WidthText.Text, out value))
                {
                    value = (int)System.Math.Max(1, System.Math.Min(value, OriginalSize.Width * MaxScaleFactor));
                    Value = new Int32Size( value, Value.Height );
                }
                // Rewrites both boxes from Value, which drops text that could not be committed,
                // such as a number too large for int.
                UpdateImageSizes();
            }
            else
            {
                // An empty box is refilled from the current Value.
                UpdateImageSizes();
            }
        }

        private void OnHeightTextBoxLostFocus(object d, RoutedEventArgs e)
        {
            var textBox = d as TextBox;

            if (!string.IsNullOrWhiteSpace(textBox.Text))
            {
                int value;
                if (!IsValid && int.TryParse(HeightText.Text, out value))
                {
                    // Same clamp as for the width, but against OriginalSize.Height.
                    value = (int)System.Math.Max(1, System.Math.Min(value, OriginalSize.Height * MaxScaleFactor));
                    Value = new Int32Size(Value.Width, value);
                }
                UpdateImageSizes();
            }
            else
            {
                UpdateImageSizes();
            }
        }

        private void OnWidthTextChanged(object d, TextChangedEventArgs e)
        {
            if (!_textBoxLocked)
            {
                // The lock stays set while the change is processed, so text written during it does
                // not start another round.
                _textBoxLocked = true;
                ManageWidthChange();
                _textBoxLocked = false;
            }
        }

        private void OnHeightTextChanged(object d, TextChangedEventArgs e)
        {
            if (!_textBoxLocked)
            {
                _textBoxLocked = true;
                ManageHeightChange();
                _textBoxLocked = false;
            }
        }

        private void ManageWidthChange()
        {
            //valid?
            int width;
            // Text that is not a whole int leaves Value unchanged and only clears IsValid.
            if (!int.TryParse(WidthText.Text, out width))
            {
                IsValid = false;
                return;
            }
            IsValid = true;

            // out of limits?
            if (width < MinPixelWidth)
            {
                // A value below the minimum is raised to it and still counts as valid; with the
                // default MinPixelWidth, 0 becomes 1.
                width = MinPixelWidth;
            }
            else if( width > MaxScaleFactor * OriginalSize.Width)
            {
                // An entry that is too large is rejected, not clamped, and Value stays as it was
                // until the box loses focus.
                IsValid = false;
                return;
            }

            // limits
            if (IsHomotetic)
            {
                int heightVal;
                int widthVal;
                // ComputeSize is given OriginalSize and returns both dimensions for the typed
                // width and DontEnLarge.
                var widthX = new ImageLength(ImageLengthType.Width, width, DontEnLarge);
                widthX.ComputeSize(OriginalSize.Width, OriginalSize.Height, out widthVal, out heightVal);
                if (heightVal > MaxHeight * OriginalSize.Height)
                {
                    var height = new ImageLength(ImageLengthType.Height, (int) System.Math.Round(MaxHeight * OriginalSize.Height), DontEnLarge);
                    height.ComputeSize(OriginalSize.Width, OriginalSize.Height, out widthVal, out heightVal);
                }
                else if (heightVal < MinPixelHeight)
                {
                    // If the derived height is under MinPixelHeight, the pair is recomputed from
                    // MinPixelHeight, which overrides the typed width.
                    var height = new ImageLength(ImageLengthType.Height, MinPixelHeight, DontEnLarge);
                    height.ComputeSize(OriginalSize.Width, OriginalSize.Height, out widthVal, out heightVal);
                }


                // When the pair equals the current Value, assigning it may not raise
                // OnValuePropertyChanged, so the boxes are refreshed here. For example, 0 raised
                // to a width of 1 that is already current shows 1 again. The caller still holds
                // the lock, so this rewrite does not loop back.
                bool same = (widthVal == Value.Width) && (heightVal == Value.Height);
                Value = new Int32Size(widthVal, heightVal);
                if (same)
                {
                    UpdateImageSizes();
                }

            }
            else
            {
                // Without IsHomotetic only the width changes and the height stays as it was.
                bool same = (width == Value.Width);
                Value = new Int32Size(width, Value.Height);
                if (same)
                {
                    UpdateImageSizes();
                }
            }
        }
        private static void OnCanPaste (object d, CanExecuteRoutedEventArgs e)
        {
			var clipboardText = string.Empty;
			// A failure to read the clipboard is treated as an empty clipboard, which disables
			// paste.
			try
			{
                clipboardText = Clipboard.GetText(TextDataFormat.Text);
			}
			catch (Exception)
			{
			}
			if (!string.IsNullOrEmpty(clipboardText))
            {
                // Trim text
                clipboardText = clipboardText.Trim();

                // Check if clipboard contains Integer value
                int value;
                // Int32.TryParse also accepts a leading sign, so "-5" enables paste.
                if (Int32.TryParse(clipboardText, out value))
                {
                    e.CanExecute = true;
                    e.Handled = true;
                    return;
                }
            }

            e.CanExecute = false;
            e.Handled = true;
        }

        /// <summary>
        /// Added as the pasting handler in the constructor. A trimmed integer replaces the whole
        /// box text rather than being inserted at the caret, so " 1200 " gives "1200", while "12px"
        /// leaves the box unchanged.
        /// </summary>
        private static void OtherTextBoxPaste (object d, DataObjectPastingEventArgs e)
        {
            var textBox = d as TextBox;

            // read from clipboard!
            string clipboardText = Clipboard.GetText(TextDataFormat.Text);

            if (!string.IsNullOrEmpty(clipboardText))
            {
                // Trim text
                clipboardText = clipboardText.Trim();

                // Check if clipboard contains Integer value
                int value;
                if (Int32.TryParse(clipboardText, out value))
                {
                    textBox.Text = clipboardText;
                }
            }

            e.Handled = true;
            // Cancelling the command stops the default paste, so the raw clipboard text is not
            // inserted as well.
            e.CancelCommand();
        }

        private void OnUserControlKeyDown(object d, KeyEventArgs e)
        {
            bool ctrlDown = (InputManager.Current.PrimaryKeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            // numbers
            if (e.Key >= Key.D0 && e.Key <= Key.D9)
            {
                // Top-row digits pass even with Shift held; the symbol that Shift produces is
                // still rejected by NumberValidationTextBox.
                return;
            }
            // With Ctrl held any key passes, which keeps shortcuts such as Ctrl+C and Ctrl+V
            // working.
            if (ctrlDown)
            {
                return;
            }
            // numeric keypad
            if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
            {
                return;
            }
            // special keys
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab || e.Key == Key.Enter || e.Key == Key.LeftCtrl || e.Key == Key.Left || e.Key == Key.Right)
            {
                return;
            }
            // Any other key, such as a letter, Up or Home, is marked handled.
            e.Handled = true;
        }

        private void ManageHeightChange()
        {
            //valid?
            int height;
            if (!int.TryParse(HeightText.Text, out height))
            {
                IsValid = false;
                return;
            }
            IsValid = true;

            // out of limits?
            if (height < MinPixelHeight)
            {
                height = MinPixelHeight;
            }
            else if (height > MaxScaleFactor * OriginalSize.Height)
            {
                IsValid = false;
                return;
            }

            // limits
            if (IsHomotetic)
            {
                int heightVal;
                int widthVal;
                var heightX = new ImageLength(ImageLengthType.Height, height, DontEnLarge);
                heightX.ComputeSize(OriginalSize.Width, OriginalSize.Height, out widthVal, out heightVal);
                // A width derived from the typed height that exceeds MaxScaleFactor times the
                // original width makes the pair be recomputed from that cap, rounded; with factor
                // 2 and an original width of 4000 the cap is 8000.
                if (widthVal > MaxScaleFactor * OriginalSize.Width)
                {
                    var width = new ImageLength(ImageLengthType.Width, (int) System.Math.Round(MaxScaleFactor * OriginalSize.Width), DontEnLarge);
                    width.ComputeSize(OriginalSize.Width, OriginalSize.Height, out widthVal, out heightVal);
                }
                else if (widthVal < MinPixelWidth)
                {
                    // A derived width below MinPixelWidth makes the pair come from MinPixelWidth
                    // instead.
                    var width = new ImageLength(ImageLengthType.Width, MinPixelWidth, DontEnLarge);
                    width.ComputeSize(OriginalSize.Width, OriginalSize.Height, out widthVal, out heightVal);
                }

                bool same = (widthVal == Value.Width) && (heightVal == Value.Height);
                Value = new Int32Size(widthVal, heightVal);
                if (same)
                {
                    UpdateImageSizes();
                }
            }
            else
            {
                // Without IsHomotetic only the height changes.
                bool same = (height == Value.Height);
                Value = new Int32Size(Value.Width, height);
                if (same)
                {
                    UpdateImageSizes();
                }
            }
        }

        /// <summary>
        /// Writes Value into both boxes and skips any box not yet created. Callers that must not
        /// have the writes treated as typing set _textBoxLocked first.
        /// </summary>
        private void UpdateImageSizes()
        {
            if (WidthText != null)
            {
                WidthText.Text = Value.Width.ToString();
            }
            if (HeightText != null)
            {
                HeightText.Text = Value.Height.ToString();
            }
        }
    }
}
