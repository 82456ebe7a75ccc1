/*
 * Implements a text box whose template shows an embedded label, a placeholder, a caps-lock
 * indicator and a keyboard-language indicator, and which switches fonts to hide or show password
 * text. Template parts and resources are looked up through private properties on first use and
 * cached in fields, so they can only be reached once the template has been applied.
 * OnApplyTemplate wires the text, focus and key handlers and sets the starting placeholder and
 * password state. The handlers then keep the indicators, label opacity and error-hover background
 * in step with text, focus, mouse and keyboard changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.TextBoxes
{
    /// <summary>
    /// Interaction logic for InputField.xaml
    /// </summary>
    public partial class InputField : TextBox
    {
        #region Instances

        /// <summary>
        /// These three values are plain fields, not dependency properties, so XAML can set them but
        /// bindings and change notifications do not reach them.
        /// </summary>
        private string _embeddedLabelText;

        private string _placeholderText;

        private bool _isPassword;

        /// <summary>
        /// The fields below stay null until the matching private property reads them from the
        /// template or resources, and then hold that value for the life of the control.
        /// </summary>
        private System.Windows.Controls.Border _inputBorder;

        private UIElement _embeddedLabel;

        private UIElement _placeholder;

        private UIElement _capsLockIndicator;

        private TextBlock _languageIndicator;

        private FontFamily _customFont;

        private FontFamily _regularFont;

        private Brush _inputErrorHoverBackgroundBrush;

        private Brush _inputBackgroundBrush;

        #endregion

        #region Constructors

        public InputField()
        {
            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The decision uses the template's own label text block, not the EmbeddedLabelText
            // field. Blank or whitespace-only text hides the label; a missing part makes the cast
            // yield null and this line throw.
            if (string.IsNullOrWhiteSpace(((TextBlock)GetTemplateChild("PART_EmbeddedLabelText")).Text))
                this.EmbeddedLabel.Visibility = Visibility.Hidden;

            this.TextChanged += OnTextChanged;
            this.GotFocus += GotFocused;
            this.LostFocus += LostFocused;
            this.KeyDown += Field_KeyDown;
            // Syncs the placeholder with any text already present before the first TextChanged
            // event arrives.
            this.OnEmbeddedLabelShown();

            // Password fields start in the hidden font, so characters are never shown in the
            // regular font when the control first appears.
            if (this.IsPassword)
                HidePasswordText();
        }
        
        #endregion

        #region Properties

        public string EmbeddedLabelText
        {
            get { return _embeddedLabelText; }
            set { _embeddedLabelText = value; }
        }

        public string PlaceholderText
        {
            get { return _placeholderText; }
            set { _placeholderText = value; }
        }

        public bool IsPassword
        {
            get { return _isPassword; }
            set { _isPassword = value; }
        }

        /// <summary>
        /// GetTemplateChild returns null before the template is applied, and a null result is not
        /// cached, so a later access retries the lookup.
        /// </summary>
        private Border InputBorder => _inputBorder ?? (_inputBorder = (Border)GetTemplateChild("PART_Border"));

        private UIElement EmbeddedLabel => _embeddedLabel ?? (_embeddedLabel = (UIElement)GetTemplateChild("PART_EmbeddedLabel"));

        private UIElement Placeholder => _placeholder ?? (_placeholder = (UIElement)GetTemplateChild("PART_Placeholder"));

        private UIElement CapsLockIndicator => _capsLockIndicator ?? (_capsLockIndicator = (UIElement)GetTemplateChild("PART_CapsLockIndicator"));

        private TextBlock LanguageIndicator => _languageIndicator ?? (_languageIndicator = (TextBlock) GetTemplateChild("PART_LanguageIndicator"));

        /// <summary>
        /// FindResource throws when no resource with this key is found up the element tree or in
        /// the application.
        /// </summary>
        private FontFamily Password => _customFont ?? (_customFont = (FontFamily) this.FindResource("Password"));

        private FontFamily RobotoBold => _regularFont ?? (_regularFont = (FontFamily) this.FindResource("RobotoBold"));

        /// <summary>
        /// The application resource must be a Color; the brush is built once and reused for every
        /// hover.
        /// </summary>
        private Brush InputErrorHoverBackgroundBrush => _inputErrorHoverBackgroundBrush ?? (_inputErrorHoverBackgroundBrush = new SolidColorBrush((Color)Application.Current.Resources["InputErrorHoverBackgroundColor"]));

        private Brush InputBackgroundBrush => _inputBackgroundBrush ?? (_inputBackgroundBrush = new SolidColorBrush((Color)Application.Current.Resources["InputBackgroundColor"]));

        #endregion

        #region Event methods

        private void OnEmbeddedLabelShown()
        {
            // Only null or empty text counts as empty, so a single space hides the placeholder.
            if (string.IsNullOrEmpty(this.Text))
            {
                this.Placeholder.Visibility = Visibility.Visible;
            }
            else
            {
                this.Placeholder.Visibility = Visibility.Hidden;
            }
        }

        private void OnCapsLockChanged()
        {
            // Collapsed, unlike Hidden, also releases the indicator's layout space while caps lock
            // is off.
            if (System.Console.CapsLock)
            {
                this.CapsLockIndicator.Visibility = Visibility.Visible;
            }
            else
            {
                this.CapsLockIndicator.Visibility = Visibility.Collapsed;
            }
        }

        private void OnLanguageChanged(object o, System.Windows.Input.InputLanguageEventArgs e)
        {
            // Shows the new language as an upper-case two-letter code, for example en-US becomes
            // "EN".
            this.LanguageIndicator.Text = e.NewLanguage.TwoLetterISOLanguageName.ToUpper();
        }

        /// <summary>
        /// Pressing the eye icon shows the text; the release and mouse-leave handlers below hide it
        /// again, so it is visible only while the button is held over the icon.
        /// </summary>
        private void EyeIcon_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DisplayPasswordText();
        }

        private void EyeIcon_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            HidePasswordText();
        }

        private void EyeIcon_MouseLeave(object sender, MouseEventArgs e)
        {
            // Covers the case where the button is released after the pointer has left the icon,
            // which would otherwise leave the text shown.
            HidePasswordText();
        }

        private void HidePasswordText()
        {
            this.FontFamily = Password;
            // The hidden font is drawn at 18 and the visible font at 14, so each switch also
            // resizes the text.
            this.FontSize = 18;
        }

        private void DisplayPasswordText()
        {
            this.FontFamily = RobotoBold;
            this.FontSize = 14;
        }

        private void OnMouseEnter(object o, MouseEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.Text))
            {
                // The label becomes visible on hover only when there is text; the leave handler
                // always resets opacity to 0.
                this.EmbeddedLabel.Opacity = 1;
            }

            // The darker error background applies only while a validation error exists and the
            // field lacks focus, so a focused field keeps its focus styling.
            if (Validation.GetHasError(this) && !this.IsFocused)
                // change the border to the wished darker background
                this.InputBorder.Background = this.InputErrorHoverBackgroundBrush;
        }

        private void OnMouseLeave(object o, MouseEventArgs e)
        {
            this.EmbeddedLabel.Opacity = 0; // Don't use Visibility.Hidden. Else tooltips for the target controls never be displayed.

            if (Validation.GetHasError(this) && !this.IsFocused)
                // change the border to the wished background
                this.InputBorder.Background = this.InputBackgroundBrush;
        }

        private void OnTextChanged(object o, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.OnEmbeddedLabelShown();
        }

        private void GotFocused(object o, RoutedEventArgs e)
        {
            // Only the focused field listens to the shared InputLanguageManager; LostFocused
            // removes the handler so unfocused fields are not updated or kept referenced.
            System.Windows.Input.InputLanguageManager.Current.InputLanguageChanged += this.OnLanguageChanged;
            this.OnCapsLockChanged();
            // Refreshes both indicators at once on focus, passing the current language as both the
            // old and new value because no change has actually occurred.
            this.OnLanguageChanged(this, new InputLanguageChangedEventArgs(System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage, System.Windows.Input.InputLanguageManager.Current.CurrentInputLanguage));
        }

        private void LostFocused(object o, RoutedEventArgs e)
        {
            System.Windows.Input.InputLanguageManager.Current.InputLanguageChanged -= this.OnLanguageChanged;
        }

        private void Field_KeyDown(object o, KeyEventArgs e)
        {
            // Only the caps-lock key triggers a refresh; other keys leave the indicator as it is.
            if (e.Key == Key.CapsLock)
            {
                this.OnCapsLockChanged();
            }
        }
        #endregion 
    }
}
