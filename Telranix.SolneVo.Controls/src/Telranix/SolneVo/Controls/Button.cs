using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A button with an icon that can open a flyout when clicked.
    /// </summary>
    public class Button : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(IconElement), typeof(Button), new PropertyMetadata(null));

        public static readonly DependencyProperty FlyoutProperty = DependencyProperty.Register(
            nameof(Flyout), typeof(FlyoutBase), typeof(Button), new PropertyMetadata(null, OnFlyoutChanged));

        private bool _isFlyoutOpen;

        public IconElement Icon
        {
            get => (IconElement)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public FlyoutBase Flyout
        {
            get => (FlyoutBase)GetValue(FlyoutProperty);
            set => SetValue(FlyoutProperty, value);
        }

        /// <summary>
        /// True while the flyout opened by this button is showing.
        /// </summary>
        protected bool IsFlyoutOpen => _isFlyoutOpen;

        /// <summary>
        /// Moves the Opened and Closed handlers from the old flyout to the new one. A flyout that
        /// was replaced then no longer changes this button's states.
        /// </summary>
        private static void OnFlyoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (Button)d;
            if (e.OldValue is FlyoutBase oldFlyout)
            {
                oldFlyout.Opened -= button.OnFlyoutOpened;
                oldFlyout.Closed -= button.OnFlyoutClosed;
            }
            if (e.NewValue is FlyoutBase newFlyout)
            {
                newFlyout.Opened += button.OnFlyoutOpened;
                newFlyout.Closed += button.OnFlyoutClosed;
            }
        }

        private void OnFlyoutOpened(object sender, RoutedEventArgs e)
        {
            _isFlyoutOpen = true;
            UpdateVisualStates(true);
        }

        private void OnFlyoutClosed(object sender, RoutedEventArgs e)
        {
            _isFlyoutOpen = false;
            UpdateVisualStates(true);
        }

        protected override void OnClick()
        {
            base.OnClick();
            FlyoutBase flyout = Flyout;
            // An open flyout is left as it is, so a click never closes it here. base.OnClick runs
            // first, so Click handlers see the flyout still closed.
            if (flyout != null && !flyout.IsOpen)
            {
                // The target is set on every opening, so the flyout always opens at this button.
                flyout.PlacementTarget = this;
                flyout.IsOpen = true;
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The first states are applied without transitions. Flyout opening and closing later
            // use transitions.
            UpdateVisualStates(false);
        }

        internal void UpdateVisualStates(bool useTransitions)
        {
            ChangeVisualStates(useTransitions);
        }

        /// <summary>
        /// Moves the template to the visual states of the current state.
        /// </summary>
        protected virtual void ChangeVisualStates(bool useTransitions)
        {
        }
    }
}
