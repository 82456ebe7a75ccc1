using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Telranix.SolneVo.PhotoStudio.Controls
{
    /// <summary>
    /// Content control that switches between "Visible" and "Hidden" visual states; after IsActive
    /// turns false it stays visible for StopDuration seconds before hiding.
    /// </summary>
    public class AISmokeLayer : ContentControl
    {
        #region private fields

        private DispatcherTimer _changingTimer;

        private bool _isChanging;
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets whether the AISmoke should appear
        /// </summary>
        public bool IsActive
        {
            get { return (bool)GetValue(IsActiveProperty); }
            set { SetValue(IsActiveProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for IsActive.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.Register("IsActive", typeof(bool), typeof(AISmokeLayer), new PropertyMetadata(false, OnIsActiveChanged));

        /// <summary>
        /// Internal callback handling IsActive DependencyProperty change.
        /// </summary>
        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var source = d as AISmokeLayer;
            if (source == null) return;
            source.OnIsActiveChanged((bool)e.OldValue, (bool)e.NewValue);
        }

        /// <summary>
        /// Raises the DependencyProperty changed.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected virtual void OnIsActiveChanged(bool oldValue, bool newValue)
        {
            // Reactivating cancels any pending stop delay, so a quick false-then-true never hides
            // the layer.
            if (newValue)
            {
                DestroyTimer(ref _changingTimer);
                StartChanging();
            }
            else
            {
                // Deactivating only arms the delay timer; while IsActive is false the state follows
                // the changing flag, so the layer switches to "Hidden" once the timer clears it.
                StartTimer(StopDuration);
            }
            // Runs on both edges; a no-op until a template has been applied.
            UpdateVisualState();
        }

        /// <summary>
        /// Gets or sets the time during which the AISmoke should appear when stopping
        /// </summary>
        public double StopDuration
        {
            get { return (double)GetValue(StopDurationProperty); }
            set { SetValue(StopDurationProperty, value); }
        }

        /// <summary>
        /// DependencyProperty for StopDuration.
        /// </summary>
        public static readonly DependencyProperty StopDurationProperty =
            DependencyProperty.Register("StopDuration", typeof(double), typeof(AISmokeLayer), new PropertyMetadata(2.0));
        #endregion

        /// <summary>
        /// Static constructor ensures that default style is picked up from
        /// the theme.
        /// </summary>
        static AISmokeLayer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(
                typeof(AISmokeLayer), new FrameworkPropertyMetadata(typeof(AISmokeLayer)));
        }

        public AISmokeLayer()
        {
            // The flag reads inverted: true here means no template yet, and visual state updates
            // are skipped until OnApplyTemplate clears it.
            _controlIsLoaded = true;
        }

        private bool _controlIsLoaded;

        /// <summary>
        /// Builds the visual tree for the control.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _controlIsLoaded = false;
            // Snaps to the initial state without transitions so the control does not animate in on
            // first load.
            UpdateVisualState(false);
        }

        /// <summary>
        /// Updates current control visual state
        /// </summary>
        private void UpdateVisualState(bool useTransitions = true)
        {
            if (!_controlIsLoaded)
            {
                ChangeVisualState(useTransitions);
            }
        }

        /// <summary>
        /// Specifies the current visual state.
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when updating the visual state, false
        /// to snap directly to the new visual state.
        /// </param>
        protected virtual void ChangeVisualState(bool useTransitions)
        {
            if (IsActive)
            {
                VisualStateManager.GoToState(this, "Visible", useTransitions);                
            }
            else
            {
                VisualStateManager.GoToState(this, _isChanging ? "Visible" : "Hidden", useTransitions);                
            }
        }

        private void StartChanging()
        {
            _isChanging = true;
            UpdateVisualState();
        }

        private void StopChanging()
        {
            _isChanging = false;
            UpdateVisualState();
        }

        /// <summary>
        /// Reuses one timer; restarting it resets the countdown, so repeated stops within the delay
        /// extend it rather than stacking ticks.
        /// </summary>
        private void StartTimer(double delay = 2.0)
        {
            if (_changingTimer == null)
            {
                _changingTimer = new DispatcherTimer(DispatcherPriority.Normal);
                _changingTimer.Tick += OnStopDelayFinished;
            }
            else
            {
                _changingTimer.Stop();
            }

            StartTimer(_changingTimer, TimeSpan.FromSeconds(delay));
        }

        /// <summary>
        /// Sets the timer duration and starts it
        /// </summary>
        private static void StartTimer(DispatcherTimer timer, TimeSpan duration)
        {
            timer.Interval = duration;
            timer.Start();
        }

        /// <summary>
        /// Destroys a previously allocated timer
        /// </summary>
        private void DestroyTimer(ref DispatcherTimer timer)
        {
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }
        }

        /// <summary>
        /// Fires once per stop: the timer is destroyed here, so it never ticks again.
        /// </summary>
        private void OnStopDelayFinished(object sender, EventArgs e)
        {
            StopChanging();
            DestroyTimer(ref _changingTimer);
        }

    }
}
