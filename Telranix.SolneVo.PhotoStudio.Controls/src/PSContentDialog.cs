/*
 * Extends a content dialog with title alignment, severity, footer content and template, left
 * footer content and button orientation, so dialogs can be declared in XAML. Severity and
 * Orientation each drive a visual state. Their change callbacks and OnApplyTemplate call an update
 * method that maps the current value to a state name and moves the control there without
 * transitions. Both update methods return early while _isVisualStateChangeSuspended is set, so
 * OnApplyTemplate runs them again after the base template is applied, catching up on values set
 * before then. The static constructor points the default style key at this type and makes the
 * first button the default one.
 */
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// This class allows dialog creation using xaml
    /// </summary>
    public class PSContentDialog : ContentDialog
    {
        #region DependencyProperties

        #region TitleAlignment
        /// <summary>
        /// Defaults to Center and has no change callback, so nothing in this class reacts when it
        /// changes.
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty =
            DependencyProperty.Register("TitleAlignment", typeof(HorizontalAlignment), typeof(PSContentDialog), new PropertyMetadata(HorizontalAlignment.Center));

        /// <summary>
        /// Gets or sets title horizontal alignment
        /// </summary>
        public HorizontalAlignment TitleAlignment
        {
            get { return (HorizontalAlignment)GetValue(TitleAlignmentProperty); }
            set { SetValue(TitleAlignmentProperty, value); }
        }
        #endregion

        #region Severity
        /// <summary>
        /// Defaults to Neutral, and OnSeverityChanged runs on every change, so the visual state
        /// follows Severity whenever the update is not suspended.
        /// </summary>
        public static readonly DependencyProperty SeverityProperty =
            DependencyProperty.Register("Severity", typeof(ContentDialogSeverity), typeof(PSContentDialog), new PropertyMetadata(ContentDialogSeverity.Neutral, OnSeverityChanged));

        /// <summary>
        /// Gets or sets the severity of the dialog
        /// </summary>
        public ContentDialogSeverity Severity
        {
            get { return (ContentDialogSeverity)GetValue(SeverityProperty); }
            set { SetValue(SeverityProperty, value); }
        }

        /// <summary>
        /// The callback is registered only on this type, so d is always a PSContentDialog or a
        /// subclass and the cast holds.
        /// </summary>
        private static void OnSeverityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PSContentDialog)d).UpdateVisualStateForSeverity();
        }

        private void UpdateVisualStateForSeverity()
        {
            if (_isVisualStateChangeSuspended)
                return;
            // Any Severity value not matched by a case below keeps the state name Informational.
            string state = "Informational";
            switch (Severity)
            {
                // Each case uses nameof on the enum member, so the state name is the member's own
                // name; for example Warning moves to the state "Warning", and the template has to
                // define states with exactly these names for GoToState to have an effect.
                case ContentDialogSeverity.Success:
                    state = nameof(ContentDialogSeverity.Success);
                    break;
                case ContentDialogSeverity.Warning:
                    state = nameof(ContentDialogSeverity.Warning);
                    break;
                case ContentDialogSeverity.Error:
                    state = nameof(ContentDialogSeverity.Error);
                    break;
                case ContentDialogSeverity.Neutral:
                    state = nameof(ContentDialogSeverity.Neutral);
                    break;
                case ContentDialogSeverity.None:
                    state = nameof(ContentDialogSeverity.None);
                    break;
            }
            // Passing false for useTransitions makes the switch immediate, both on property
            // changes and on the catch-up call from OnApplyTemplate.
            VisualStateManager.GoToState(this, state, false);
        }
        #endregion

        #region Footer
        public static readonly DependencyProperty FooterProperty =
            DependencyProperty.Register("Footer", typeof(object), typeof(PSContentDialog), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets footer
        /// </summary>
        public object Footer
        {
            get { return GetValue(FooterProperty); }
            set { SetValue(FooterProperty, value); }
        }
        #endregion

        #region FooterTemplate
        public static readonly DependencyProperty FooterTemplateProperty =
            DependencyProperty.Register("FooterTemplate", typeof(DataTemplate), typeof(PSContentDialog), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets  content dialog footer DataTemplate
        /// </summary>
        public DataTemplate FooterTemplate
        {
            get { return (DataTemplate)GetValue(FooterTemplateProperty); }
            set { SetValue(FooterTemplateProperty, value); }
        }
        #endregion

        #region Orientation
        /// <summary>
        /// Defaults to Horizontal, and every change goes through OnOrientationChanged to the visual
        /// state update.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PSContentDialog), new PropertyMetadata(Orientation.Horizontal, OnOrientationChanged));

        /// <summary>
        /// Gets or sets the <see cref="T:System.Windows.Controls.Orientation" /> of button.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PSContentDialog)d).UpdateVisualStateForOrientation();
        }

        private void UpdateVisualStateForOrientation()
        {
            if (_isVisualStateChangeSuspended)
                return;
            // The state name is the enum value followed by "Orientation", so Horizontal gives
            // "HorizontalOrientation" and Vertical gives "VerticalOrientation".
            VisualStateManager.GoToState(this, $"{Orientation}Orientation", false);
        }
        #endregion

        #region FooterLeftContent
        public static readonly DependencyProperty LeftContentProperty =
            DependencyProperty.Register("LeftContent", typeof(object), typeof(PSContentDialog), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets left content visible in footer border
        /// </summary>
        public object LeftContent
        {
            get { return GetValue(LeftContentProperty); }
            set { SetValue(LeftContentProperty, value); }
        }
        #endregion
        #endregion

        static PSContentDialog()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PSContentDialog), new FrameworkPropertyMetadata(typeof(PSContentDialog)));

            // Overrides the inherited DefaultButton default for this type only, so a
            // PSContentDialog that does not set it treats the first button as the default.
            DefaultButtonProperty.OverrideMetadata(typeof(PSContentDialog), new FrameworkPropertyMetadata(ContentDialogButton.First));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Both updates run after base.OnApplyTemplate, so the template's visual states exist
            // by the time the current Severity and Orientation are applied.
            UpdateVisualStateForSeverity();

            UpdateVisualStateForOrientation();
        }
    }
}
