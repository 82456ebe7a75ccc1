/*
 * A templated text box that shows a placeholder while empty and switches to a password font when
 * IsPassword is set. While focused, it shows the Caps Lock state and the current input language
 * through template parts. OnApplyTemplate subscribes the text, focus and key handlers and sets the
 * initial placeholder and font. Gaining focus subscribes to InputLanguageManager language changes,
 * and losing focus removes that subscription. Template parts, fonts and brushes are looked up on
 * first use and cached in fields. The eye icon handlers swap between the password and normal
 * fonts, and the hover handlers repaint the border only when validation reports an error and the
 * box is not focused.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.TextBoxes.Feedback
{
    /// <summary>
    /// Logica di interazione per InputField.xaml
    /// </summary>
    public partial class InputField : TextBox
    {
        /// <summary>
        /// Caches filled by the lazy accessors below; each stays null until its first access.
        /// </summary>
        private Border _Border;
        private UIElement _Placeholder;
        private UIElement _CapsLockIndicator;
        private System.Windows.Controls.TextBlock _LanguageIndicator;
        private System.Windows.Media.FontFamily _passwordFontFamily;
        private System.Windows.Media.FontFamily _normalFontFamily;
        private System.Windows.Media.Brush _inputErrorHoverBrush;
        private System.Windows.Media.Brush _inputBrush;

        public InputField()
        {
            InitializeComponent();
        }

        /// <summary>
        /// These are plain CLR properties, not dependency properties, so they cannot be binding
        /// targets and changing them raises no notification.
        /// </summary>
        public string EmbeddedLabelText { get; set; }
        public string PlaceholderText { get; set; }
        /// <summary>
        /// Read only in OnApplyTemplate, so a later change takes effect only if the template is
        /// applied again.
        /// </summary>
        public bool IsPassword { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            TextChanged += HandleTextChanged;
            GotFocus += HandleGotFocus;
            LostFocus += HandleLostFocus;
            KeyDown += HandleKeyDown;

            // Covers text that is already present when the template is applied, since TextChanged
            // only reports later edits.
            SwitchEmbeddedLabel(Text);

            if (IsPassword)
            {
                PasswordFontFamily();
            }
        }

        /// <summary>
        /// Each accessor fetches its template part or resource on first use and keeps it;
        /// FindResource searches upward from this control and throws if the key is absent.
        /// </summary>
        private Border PART_Border => _Border ?? (_Border = (Border)GetTemplateChild("PART_Border"));
        private UIElement PART_Placeholder => _Placeholder ?? (_Placeholder = (UIElement)GetTemplateChild("PART_Placeholder"));
        private UIElement PART_CapsLockIndicator => _CapsLockIndicator ?? (_CapsLockIndicator = (UIElement)GetTemplateChild("PART_CapsLockIndicator"));
        private System.Windows.Controls.TextBlock PART_LanguageIndicator => _LanguageIndicator ?? (_LanguageIndicator = (System.Windows.Controls.TextBlock)GetTemplateChild("PART_LanguageIndicator"));
        private System.Windows.Media.FontFamily _PasswordFontFamily => _passwordFontFamily ?? (_passwordFontFamily = (FontFamily)FindResource("Password"));
        private System.Windows.Media.FontFamily _NormalFontFamily => _normalFontFamily ?? (_normalFontFamily = (FontFamily)FindResource("RobotoBold"));
        /// <summary>
        /// The brushes are built from Color entries in the application resources, so each instance
        /// creates its own SolidColorBrush on first hover.
        /// </summary>
        private System.Windows.Media.Brush _InputErrorHoverBackground => _inputErrorHoverBrush ?? (_inputErrorHoverBrush = new SolidColorBrush((Color)Application.Current.Resources["InputErrorHoverBackgroundColor"]));
        private System.Windows.Media.Brush _InputBackground => _inputBrush ?? (_inputBrush = new SolidColorBrush((Color)Application.Current.Resources["InputBackgroundColor"]));

        private void SwitchEmbeddedLabel(string text)
        {
            // Hidden rather than Collapsed keeps the placeholder's layout space, so the box does
            // not resize when text is typed.
            if (string.IsNullOrEmpty(text))
            {
                PART_Placeholder.Visibility = Visibility.Visible;
            }
            else
            {
                PART_Placeholder.Visibility = Visibility.Hidden;
            }
        }

        private void SwitchCapslockIndicator()
        {
            // Console.CapsLock reads the keyboard toggle state; Collapsed frees the indicator's
            // space when Caps Lock is off.
            if (Console.CapsLock)
            {
                PART_CapsLockIndicator.Visibility = Visibility.Visible;
            }
            else
            {
                PART_CapsLockIndicator.Visibility = Visibility.Collapsed;
            }
        }

        void HandleLanguageChanged(object sender, System.Windows.Input.InputLanguageEventArgs e)
        {
            // Shows the upper-cased two-letter ISO code, so a culture whose code is "it" appears
            // as "IT".
            PART_LanguageIndicator.Text = e.NewLanguage.TwoLetterISOLanguageName.ToUpper();
        }

        /// <summary>
        /// Holding the mouse down on the eye icon shows the text in the normal font; releasing the
        /// button or leaving the icon restores the password font.
        /// </summary>
        private void EyeIcon_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            NormalFontFamily();
        }

        private void EyeIcon_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PasswordFontFamily();
        }

        private void EyeIcon_MouseLeave(object sender, MouseEventArgs e)
        {
            PasswordFontFamily();
        }

        private void PasswordFontFamily()
        {
            FontFamily = _PasswordFontFamily;
            // The password font gets 18 and the normal font 14, so toggling changes the size as
            // well as the face.
            FontSize = 18;
        }

        private void NormalFontFamily()
        {
            FontFamily = _NormalFontFamily;
            FontSize = 14;
        }

        #region Eventhandlers

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            SwitchEmbeddedLabel(Text);
        }

        void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            // Both conditions must hold; otherwise the background is left as it is.
            if (System.Windows.Controls.Validation.GetHasError(this))
            {
                if (!IsFocused)
                {
                    PART_Border.Background = _InputErrorHoverBackground;
                }
            }
        }

        void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            if (System.Windows.Controls.Validation.GetHasError(this))
            {
                if (!IsFocused)
                {
                    PART_Border.Background = _InputBackground;
                }
            }
        }
        private void HandleGotFocus(object sender, RoutedEventArgs e)
        {
            // Subscribing only while focused means only the focused field updates its language
            // indicator; HandleLostFocus removes the handler.
            InputLanguageManager.Current.InputLanguageChanged += HandleLanguageChanged;
            SwitchCapslockIndicator();
            // Calls the handler directly, passing the current language as both new and previous,
            // so the indicator is filled at once rather than on the next language change.
            HandleLanguageChanged(this, new InputLanguageChangedEventArgs(InputLanguageManager.Current.CurrentInputLanguage, InputLanguageManager.Current.CurrentInputLanguage));
        }

        private void HandleLostFocus(object sender, RoutedEventArgs e)
        {
            InputLanguageManager.Current.InputLanguageChanged -= HandleLanguageChanged;
        }

        private void HandleKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Caps Lock key rechecks the indicator; other keys leave it unchanged.
            if (e.Key == Key.CapsLock)
            {
                SwitchCapslockIndicator();
            }
        }

        #endregion
    }
}
