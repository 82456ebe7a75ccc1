/*
 * A templated text box that shows a placeholder while empty and repaints its border on hover when
 * validation reports an error. OnApplyTemplate subscribes to TextChanged and sets the initial
 * placeholder visibility. Template parts and brushes are fetched on first use and cached in
 * fields. Unlike InputField, it has no handling for focus, keys, Caps Lock or the input language.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.TextBoxes.Feedback
{
    /// <summary>
    /// Logica di interazione per Textarea.xaml
    /// </summary>
    public partial class Textarea : TextBox
    {
        private Border _Border;
        private UIElement _Placeholder;
        private System.Windows.Media.FontFamily _normalFontFamily;
        private System.Windows.Media.Brush _inputErrorHoverBrush;
        private System.Windows.Media.Brush _inputBrush;

        public Textarea()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Plain CLR properties, so they cannot be binding targets and changing them raises no
        /// notification.
        /// </summary>
        public string EmbeddedLabelText { get; set; }
        public string PlaceholderText { get; set; }
        public bool IsPassword { get; set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            TextChanged += HandleTextChanged;
            // Sets the placeholder for any text present before the first TextChanged.
            SwitchEmbeddedLabel(Text);
        }

        /// <summary>
        /// Each accessor caches its part or resource after the first lookup; FindResource throws if
        /// the key is absent.
        /// </summary>
        private Border PART_Border => _Border ?? (_Border = (Border)GetTemplateChild("PART_Border"));
        private UIElement PART_Placeholder => _Placeholder ?? (_Placeholder = (UIElement)GetTemplateChild("PART_Placeholder"));
        private System.Windows.Media.FontFamily _NormalFontFamily => _normalFontFamily ?? (_normalFontFamily = (FontFamily)FindResource("RobotoBold"));
        private System.Windows.Media.Brush _InputErrorHoverBackground => _inputErrorHoverBrush ?? (_inputErrorHoverBrush = new SolidColorBrush((Color)Application.Current.Resources["InputErrorHoverBackgroundColor"]));
        private System.Windows.Media.Brush _InputBackground => _inputBrush ?? (_inputBrush = new SolidColorBrush((Color)Application.Current.Resources["InputBackgroundColor"]));

        private void SwitchEmbeddedLabel(string text)
        {
            // Hidden keeps the placeholder's layout space, so typing does not change the control's
            // size.
            if (string.IsNullOrEmpty(text))
            {
                PART_Placeholder.Visibility = Visibility.Visible;
            }
            else
            {
                PART_Placeholder.Visibility = Visibility.Hidden;
            }
        }

        #region Eventhandlers

        private void HandleTextChanged(object sender, TextChangedEventArgs e)
        {
            SwitchEmbeddedLabel(Text);
        }

        void HandleMouseEnter(object sender, MouseEventArgs e)
        {
            // Only an invalid, unfocused box changes color; otherwise the background is untouched.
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
                    // Restores the normal input background built from InputBackgroundColor.
                    PART_Border.Background = _InputBackground;
                }
            }
        }

        #endregion
    }
}
