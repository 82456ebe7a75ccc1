using System;
using System.Windows;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Button control
    /// </summary>
    /// <remarks>
    /// This class is an extension of Button with PS styling
    /// </remarks>
    public class PSButton : global::Telranix.SolneVo.Controls.Button
    {
        #region Members
        /// <summary>
        /// Starts true in the constructor so that property changes before the template exists never
        /// call VisualStateManager; OnApplyTemplate clears it.
        /// </summary>
        private bool _isVisualStateChangeSuspended;
        private FrameworkElement _root;
        #endregion

        #region Templatable Properties
        /// <summary>
        /// Read-only key keeps TemplateSettings settable only from this assembly, while templates
        /// can still bind to it.
        /// </summary>
        private static readonly DependencyPropertyKey TemplateSettingsPropertyKey = DependencyProperty.RegisterReadOnly(nameof(TemplateSettings), typeof(PSButtonTemplateSettings), typeof(PSButton), new PropertyMetadata(null));
        /// <summary>Identifies the TemplateSettings dependency property.</summary>
        public static readonly DependencyProperty TemplateSettingsProperty = TemplateSettingsPropertyKey.DependencyProperty;
        #endregion

        /// <summary>Creates an instance of a PSButton.</summary>
        public PSButton()
        {
            // Suspended until OnApplyTemplate, because template bindings such as Background are
            // not yet resolved.
            _isVisualStateChangeSuspended = true;
            TemplateSettings = new PSButtonTemplateSettings();
        }

        static PSButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PSButton), new FrameworkPropertyMetadata(typeof(PSButton)));
        }

        /// <summary>Gets the template settings calculated by the base button for use by the UIElement.</summary>
        public PSButtonTemplateSettings TemplateSettings
        {
            get { return (PSButtonTemplateSettings)GetValue(TemplateSettingsProperty); }
            internal set { SetValue(TemplateSettingsPropertyKey, value); }
        }

        /// <summary>Override if you want to change the Visual State.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _root = GetTemplateChild("LayoutRoot") as FrameworkElement;
            // The bindings from the templated properties happen during ApplyTemplate, so Background etc should be available by now
            _isVisualStateChangeSuspended = false;

            // LayoutRoot is optional; a template without it still gets its visual state set below.
            if (_root != null)
                Telranix.SolneVo.Controls.Helpers.VisualStateHelper.FixBindings(this, _root);

            // Initial state is applied without transitions so the button does not animate when it
            // first appears.
            UpdateVisualState(false);
        }

        // Updates the visual state if the change isn't suspended
        private void UpdateVisualState(bool useTransitions = true)
        {
            if (_isVisualStateChangeSuspended)
                return;

            ChangeVisualState(useTransitions);
        }

        /// <summary>
        /// Updates the visual state of the button.
        /// </summary>
        /// <param name="useTransitions"> if set to <c>true</c> animations are used to transition to the new state. </param>
        protected virtual void ChangeVisualState(bool useTransitions)
        {
            // Handle the transitions between the states
            VisualStateManager.GoToState(this, base.IsPressed ? "PressedAnimation" : "NotPressed", true);
        }

        // Sets the size related properties on the template, and moves to two next states to trigger the animation
        private void StartAnimations()
        {
            Size renderSize = RenderSize;
            // Twice the diagonal, so a circle centred anywhere inside the button still covers it.
            // For a 30 by 40 button the diagonal is 50 and CircleSize is 100.
            TemplateSettings.CircleSize = 2 * Math.Sqrt((renderSize.Width * renderSize.Width) + (renderSize.Height * renderSize.Height));

            // These animations are relative to the target's size, so each time the size is changed, we need to reset these animations.
            VisualStateManager.GoToState(this, "Updating", true);
            // Going to "Updating" first and then back forces the pressed or not pressed state to
            // be entered again, which restarts its animations with the new size.
            UpdateVisualState();
        }

        /// <summary>Provides handling for the <see cref="E:System.Windows.UIElement.MouseLeftButtonDown" /> event that occurs when the left mouse button is pressed while the mouse pointer is over this control.</summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // Position is relative to this control, so the ripple centre matches the template's
            // coordinate space.
            Point relativePosition = e.GetPosition(this);
            TemplateSettings.CircleHorizontalOffset = relativePosition.X;
            TemplateSettings.CircleVerticalOffset = relativePosition.Y;
            // Offsets must be set before StartAnimations so the restarted animation starts from
            // the click point.
            StartAnimations();
            UpdateVisualState();
        }

        /// <summary>Provides handling for the <see cref="E:System.Windows.UIElement.MouseLeftButtonUp" /> event that occurs when the left mouse button is released while the mouse pointer is over this control.</summary>
        /// <param name="e">Event data for the event.</param>
        protected override void OnMouseLeftButtonUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            UpdateVisualState();
        }

        /// <summary>Provides handling for the <see cref="E:System.Windows.FrameworkElement.SizeChanged" /> event.</summary>
        /// <param name="sizeInfo">Details of the old and new size involved in the change.</param>
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            // Runs on every size change, including the first layout, so CircleSize is always set
            // before the first press.
            base.OnRenderSizeChanged(sizeInfo);
            // A size change causes the animations to be reset
            StartAnimations();
        }
    }
}
