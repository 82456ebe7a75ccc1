/*
 * Implements a multi-line text box whose template shows a placeholder while empty and a darker
 * border background on hover when validation fails. Template parts and resources are fetched
 * through private properties on first use and cached in fields, so they are available only after
 * the template is applied. OnApplyTemplate subscribes to TextChanged and sets the starting
 * placeholder state; the mouse handlers swap the border brush according to error and focus state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Controls.TextBoxes
{
    /// <summary>
    /// Interaction logic for Textarea.xaml
    /// </summary>
    public partial class Textarea : TextBox
    {
        #region Instances

        /// <summary>
        /// These values are plain fields, not dependency properties, so they accept XAML values but
        /// not bindings.
        /// </summary>
        private string _embeddedLabelText;

        private string _placeholderText;

        private bool _isPassword;

        /// <summary>
        /// Cache fields stay null until the matching private property first reads them, then are
        /// reused.
        /// </summary>
        private System.Windows.Controls.Border _border;

        private UIElement _placeholder;

        private FontFamily _regularFont;

        private Brush _inputErrorHoverBackgroundBrush;

        private Brush _inputBackgroundBrush;

        #endregion

        #region Constructors

        public Textarea()
        {
            this.InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Subscribes before the initial sync so later edits keep the placeholder in step with
            // the text.
            this.TextChanged += OnTextChanged;
            this.OnEmbeddedLabelShown();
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
        /// Before the template is applied this lookup yields null and nothing is cached, so a later
        /// access tries again.
        /// </summary>
        private Border InputBorder => _border ?? (_border = (Border)GetTemplateChild("PART_Border"));

        private UIElement Placeholder => _placeholder ?? (_placeholder = (UIElement)GetTemplateChild("PART_Placeholder"));

        private FontFamily RobotoBold => _regularFont ?? (_regularFont = (FontFamily)this.FindResource("RobotoBold"));

        /// <summary>
        /// The application resource must be a Color; the brush is created once and reused.
        /// </summary>
        private Brush InputErrorHoverBackgroundBrush => _inputErrorHoverBackgroundBrush ?? (_inputErrorHoverBackgroundBrush = new SolidColorBrush((Color)Application.Current.Resources["InputErrorHoverBackgroundColor"]));

        private Brush InputBackgroundBrush => _inputBackgroundBrush ?? (_inputBackgroundBrush = new SolidColorBrush((Color)Application.Current.Resources["InputBackgroundColor"]));

        #endregion

        #region Event methods

        private void OnEmbeddedLabelShown()
        {
            // Only null or empty text shows the placeholder; whitespace-only text hides it.
            if (string.IsNullOrEmpty(this.Text))
            {
                this.Placeholder.Visibility = Visibility.Visible;
            }
            else
            {
                this.Placeholder.Visibility = Visibility.Hidden;
            }
        }

        private void OnMouseEnter(object o, MouseEventArgs e)
        {
            // The darker background is used only while there is a validation error and the field
            // is not focused.
            if (Validation.GetHasError(this) && !this.IsFocused)
                // change the border to the wished darker background
                this.InputBorder.Background = this.InputErrorHoverBackgroundBrush;
        }

        private void OnMouseLeave(object o, MouseEventArgs e)
        {
            // Restores the normal input background under the same error-and-unfocused condition,
            // undoing the hover change.
            if (Validation.GetHasError(this) && !this.IsFocused)
                // change the border to the wished background
                this.InputBorder.Background = this.InputBackgroundBrush;
        }

        private void OnTextChanged(object o, System.Windows.Controls.TextChangedEventArgs e)
        {
            this.OnEmbeddedLabelShown();
        }

        #endregion
    }
}
