/*
 * Extends the WPF scroll viewer with a corner radius, a set of attached scroll, zoom, rail,
 * chaining and focus properties, mouse-driven indicator states and custom wheel routing. Applying
 * the template finds the two scroll bar parts, hooks their mouse enter and leave events and
 * creates a two-second timer. Moving the mouse over the viewer sets HasMoved and restarts the
 * timer, and the timer's tick clears HasMoved. Every change goes through UpdateVisualStates, which
 * does nothing until the template is in place and then lets ChangeVisualStates pick an indicator
 * state. A wheel event scrolls horizontally when vertical scrolling is switched off by either mode
 * or visibility.
 */
namespace Telranix.SolneVo.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    /// <summary>
    /// Because this class sits in the same namespace as its own ScrollBar type, ScrollBar below
    /// resolves to that type rather than the WPF primitive.
    /// </summary>
    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(nameof(CornerRadius), typeof(CornerRadius), typeof(ScrollViewer), new PropertyMetadata(default(CornerRadius)));
        /// <summary>
        /// Stays false while OnApplyTemplate is rebuilding the part references, so any visual state
        /// request arriving in that window is dropped instead of acting on half-set fields.
        /// </summary>
        private bool _templateApplied;

        /// <summary>
        /// Either bar stays null when the template has no part of that name or the part is not a
        /// ScrollBar, and every use below checks for that.
        /// </summary>
        private ScrollBar _horizontalScrollBar;
        private ScrollBar _verticalScrollBar;

        /// <summary>
        /// Replaced on each template application; its tick is the only code path that resets
        /// HasMoved to false.
        /// </summary>
        private DispatcherTimer _timer;
        private bool _hasMoved;

        static ScrollViewer()
        {
            // Points the default style lookup at this subclass, so a theme style keyed to it is
            // picked up in place of the base viewer's style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ScrollViewer), new FrameworkPropertyMetadata(typeof(ScrollViewer)));
        }

        #region CornerRadius Dependancy Property

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        #endregion

        #region Performance

        /// <summary>
        /// A template can be applied more than once, so handlers on the previous bars and timer are
        /// detached first. Without this, the old parts would keep raising state updates and a
        /// reused bar would be subscribed twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            _templateApplied = false;

            if (_horizontalScrollBar != null)
            {
                _horizontalScrollBar.MouseEnter -= OnScrollBarManualVisibility;
                _horizontalScrollBar.MouseLeave -= OnScrollBarManualVisibility;
            }

            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.MouseEnter -= OnScrollBarManualVisibility;
                _verticalScrollBar.MouseLeave -= OnScrollBarManualVisibility;
            }

            if (_timer != null)
            {
                _timer.Tick -= HandleTimerTick;
                _timer = null;
            }

            _horizontalScrollBar = GetTemplateChild("PART_HorizontalScrollBar") as ScrollBar;
            _verticalScrollBar = GetTemplateChild("PART_VerticalScrollBar") as ScrollBar;

            // A fresh timer is built on every call, so the tick handler always refers to the
            // current instance.
            _timer = new DispatcherTimer();
            // HasMoved stays true until the pointer has rested for two full seconds after its last
            // move.
            _timer.Interval = TimeSpan.FromSeconds(2.0d);
            _timer.Tick += HandleTimerTick;

            // We are not standalone and we to manage our visibility depending on mouse events
            if (_horizontalScrollBar != null)
            {
                _horizontalScrollBar.IsStandalone = false;
                _horizontalScrollBar.MouseEnter += OnScrollBarManualVisibility;
                _horizontalScrollBar.MouseLeave += OnScrollBarManualVisibility;
            }
            if (_verticalScrollBar != null)
            {
                _verticalScrollBar.IsStandalone = false;
                _verticalScrollBar.MouseEnter += OnScrollBarManualVisibility;
                _verticalScrollBar.MouseLeave += OnScrollBarManualVisibility;
            }

            // The flag must be set before the call below, or the guard in UpdateVisualStates would
            // swallow it; passing false snaps to the initial state with no animated transition.
            _templateApplied = true;
            UpdateVisualStates(false);
        }

        /// <summary>
        /// Stopping makes the timer one-shot per idle period, and clearing HasMoved goes through
        /// the setter, which refreshes the visual state.
        /// </summary>
        private void HandleTimerTick(object sender, EventArgs e)
        {
            _timer.Stop();
            HasMoved = false;
        }

        /// <summary>
        /// The setter only calls UpdateVisualStates when the value actually changes, so a stream of
        /// mouse moves that keep it true costs no repeated state changes.
        /// </summary>
        public bool HasMoved
        {
            get => _hasMoved;
            set
            {
                if (_hasMoved != value)
                {
                    _hasMoved = value;
                    UpdateVisualStates();
                }
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown from zero. For example, moves at 0 s and
        /// 1.5 s give a single tick at 3.5 s rather than one at 2 s.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            _timer.Stop();
            _timer.Start();
            HasMoved = true;
        }

        /// <summary>
        /// Serves both enter and leave on both bars; it only re-evaluates states, because
        /// ChangeVisualStates reads IsMouseOver directly.
        /// </summary>
        private void OnScrollBarManualVisibility(object senders, MouseEventArgs e)
        {
            UpdateVisualStates();
        }

        /// <summary>
        /// All state changes pass through here so the template guard is applied in one place;
        /// transitions are on unless the caller asks otherwise.
        /// </summary>
        private void UpdateVisualStates(bool useTransitions = true)
        {
            if (!_templateApplied)
            {
                return;
            }

            ChangeVisualStates(useTransitions);
        }

        /// <summary>
        /// Sets two state groups on each call with a fixed priority: the pointer over either bar
        /// wins over recent movement, which wins over idle. For example, with HasMoved true and the
        /// pointer over the vertical bar, the result is MouseIndicatorFull and
        /// ScrollBarSeparatorExpanded. The method is virtual so a subclass can map these conditions
        /// to other states.
        /// </summary>
        protected virtual void ChangeVisualStates(bool useTransitions)
        {
            if ((_horizontalScrollBar?.IsMouseOver ?? false) || (_verticalScrollBar?.IsMouseOver ?? false))
            {
                VisualStateManager.GoToState(this, "MouseIndicatorFull", useTransitions);
                VisualStateManager.GoToState(this, "ScrollBarSeparatorExpanded", useTransitions);
            }
            else if (HasMoved)
            {
                VisualStateManager.GoToState(this, "MouseIndicator", useTransitions);
                VisualStateManager.GoToState(this, "ScrollBarSeparatorCollapsed", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "NoIndicator", useTransitions);
                VisualStateManager.GoToState(this, "ScrollBarSeparatorCollapsed", useTransitions);
            }
        }
        #endregion

        #region HorizontalScrollMode & VerticalScrollMode

        /// <summary>
        /// Registered as attached with this type as owner, so it can be set on any element; the
        /// instance property below reads the same property on this control. Defaults to Enabled.
        /// </summary>
        public static readonly DependencyProperty HorizontalScrollModeProperty = DependencyProperty.RegisterAttached(
            nameof(HorizontalScrollMode),
            typeof(ScrollMode),
            typeof(ScrollViewer),
            new UIPropertyMetadata(ScrollMode.Enabled));

        public static ScrollMode GetHorizontalScrollMode(DependencyObject element)
        {
            return (ScrollMode)element.GetValue(HorizontalScrollModeProperty);
        }

        public static void SetHorizontalScrollMode(DependencyObject element, ScrollMode value)
        {
            element.SetValue(HorizontalScrollModeProperty, value);
        }

        public ScrollMode HorizontalScrollMode
        {
            get => (ScrollMode)GetValue(HorizontalScrollModeProperty);
            set => SetValue(HorizontalScrollModeProperty, value);
        }

        /// <summary>
        /// Same pattern as the horizontal mode, also defaulting to Enabled; OnMouseWheel reads this
        /// to choose the scroll direction.
        /// </summary>
        public static readonly DependencyProperty VerticalScrollModeProperty = DependencyProperty.RegisterAttached(
            nameof(VerticalScrollMode),
            typeof(ScrollMode),
            typeof(ScrollViewer),
            new UIPropertyMetadata(ScrollMode.Enabled));

        public static ScrollMode GetVerticalScrollMode(DependencyObject element)
        {
            return (ScrollMode)element.GetValue(VerticalScrollModeProperty);
        }

        public static void SetVerticalScrollMode(DependencyObject element, ScrollMode value)
        {
            element.SetValue(VerticalScrollModeProperty, value);
        }

        public ScrollMode VerticalScrollMode
        {
            get => (ScrollMode)GetValue(VerticalScrollModeProperty);
            set => SetValue(VerticalScrollModeProperty, value);
        }
        #endregion

        #region ZoomMode (attached property)

        /// <summary>
        /// Attached property defaulting to Disabled; the instance property wraps the same
        /// registration.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.RegisterAttached(
            nameof(ZoomMode),
            typeof(ZoomMode),
            typeof(ScrollViewer),
            new UIPropertyMetadata(ZoomMode.Disabled));

        public static ZoomMode GetZoomMode(DependencyObject element)
        {
            return (ZoomMode)element.GetValue(ZoomModeProperty);
        }

        public static void SetZoomMode(DependencyObject element, ZoomMode value)
        {
            element.SetValue(ZoomModeProperty, value);
        }

        public ZoomMode ZoomMode
        {
            get => (ZoomMode) GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }
        #endregion

        #region IsHorizontalScrollChainingEnabled (attached property)

        /// <summary>
        /// Attached property defaulting to false, with static accessors for other elements and an
        /// instance wrapper for this control.
        /// </summary>
        public static readonly DependencyProperty IsHorizontalScrollChainingEnabledProperty = DependencyProperty.RegisterAttached(
            nameof(IsHorizontalScrollChainingEnabled),
            typeof(bool),
            typeof(ScrollViewer),
            new UIPropertyMetadata(false));

        public static bool GetIsHorizontalScrollChainingEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsHorizontalScrollChainingEnabledProperty);
        }

        public static void SetIsHorizontalScrollChainingEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsHorizontalScrollChainingEnabledProperty, value);
        }

        public bool IsHorizontalScrollChainingEnabled
        {
            get => (bool) GetValue(IsHorizontalScrollChainingEnabledProperty);
            set => SetValue(IsHorizontalScrollChainingEnabledProperty, value);
        }
        #endregion

        #region IsHorizontalRailEnabled (attached property)

        /// <summary>
        /// Attached property defaulting to true, unlike the chaining flags.
        /// </summary>
        public static readonly DependencyProperty IsHorizontalRailEnabledProperty = DependencyProperty.RegisterAttached(
            nameof(IsHorizontalRailEnabled),
            typeof(bool),
            typeof(ScrollViewer),
            new UIPropertyMetadata(true));

        public static bool GetIsHorizontalRailEnabled(DependencyObject element)
        {
            return (bool) element.GetValue(IsHorizontalRailEnabledProperty);
        }

        public static void SetIsHorizontalRailEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsHorizontalRailEnabledProperty, value);
        }

        public bool IsHorizontalRailEnabled
        {
            get => (bool) GetValue(IsHorizontalRailEnabledProperty);
            set => SetValue(IsHorizontalRailEnabledProperty, value);
        }
        #endregion

        #region IsVerticalScrollChainingEnabled (attached property)

        /// <summary>
        /// Vertical counterpart of the horizontal chaining flag, also defaulting to false.
        /// </summary>
        public static readonly DependencyProperty IsVerticalScrollChainingEnabledProperty = DependencyProperty.RegisterAttached(
            nameof(IsVerticalScrollChainingEnabled),
            typeof(bool),
            typeof(ScrollViewer),
            new UIPropertyMetadata(false));

        public static bool GetIsVerticalScrollChainingEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsVerticalScrollChainingEnabledProperty);
        }

        public static void SetIsVerticalScrollChainingEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsVerticalScrollChainingEnabledProperty, value);
        }

        public bool IsVerticalScrollChainingEnabled
        {
            get => (bool) GetValue(IsVerticalScrollChainingEnabledProperty);
            set => SetValue(IsVerticalScrollChainingEnabledProperty, value);
        }
        #endregion

        #region IsVerticalRailEnabled (attached property)
        /// <summary>
        /// Vertical counterpart of the horizontal rail flag, also defaulting to true.
        /// </summary>
        public static readonly DependencyProperty IsVerticalRailEnabledProperty = DependencyProperty.RegisterAttached(
            nameof(IsVerticalRailEnabled),
            typeof(bool),
            typeof(ScrollViewer),
            new UIPropertyMetadata(true));

        public static bool GetIsVerticalRailEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsVerticalRailEnabledProperty);
        }

        public static void SetIsVerticalRailEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsVerticalRailEnabledProperty, value);
        }

        public bool IsVerticalRailEnabled
        {
            get => (bool) GetValue(IsVerticalRailEnabledProperty);
            set => SetValue(IsVerticalRailEnabledProperty, value);
        }
        #endregion

        #region BringIntoViewOnFocusChange (attached property)
        /// <summary>
        /// Attached property defaulting to true, exposed both statically and through the instance
        /// wrapper.
        /// </summary>
        public static readonly DependencyProperty BringIntoViewOnFocusChangeProperty = DependencyProperty.RegisterAttached(
            nameof(BringIntoViewOnFocusChange),
            typeof(bool),
            typeof(ScrollViewer),
            new UIPropertyMetadata(true));

        public static bool GetBringIntoViewOnFocusChange(DependencyObject element)
        {
            return (bool)element.GetValue(BringIntoViewOnFocusChangeProperty);
        }

        public static void SetBringIntoViewOnFocusChange(DependencyObject element, bool value)
        {
            element.SetValue(BringIntoViewOnFocusChangeProperty, value);
        }

        public bool BringIntoViewOnFocusChange
        {
            get => (bool) GetValue(BringIntoViewOnFocusChangeProperty);
            set => SetValue(BringIntoViewOnFocusChangeProperty, value);
        }
        #endregion

        /// <summary>
        /// The base handler is not called, so this method fully replaces the default wheel
        /// handling. An event already marked handled by an inner element is left alone.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            // Vertical scrolling counts as off when either its mode or its bar visibility is
            // Disabled. In that case the wheel drives horizontal scrolling, as long as the
            // horizontal mode allows it.
            if (VerticalScrollMode == ScrollMode.Disabled
                || VerticalScrollBarVisibility == ScrollBarVisibility.Disabled)
            {
                if (HorizontalScrollMode != ScrollMode.Disabled)
                {
                    if (ScrollInfo != null)
                    {
                        // A negative delta, the wheel turned toward the user, maps to right. For
                        // example, a delta of -120 calls MouseWheelRight and +120 calls
                        // MouseWheelLeft.
                        if (e.Delta < 0)
                        {
                            ScrollInfo.MouseWheelRight();
                        }
                        else
                        {
                            ScrollInfo.MouseWheelLeft();
                        }
                    }

                    // The event is marked handled even when ScrollInfo is null, so it does not
                    // bubble on to an outer viewer. When both directions are disabled it stays
                    // unhandled and continues bubbling.
                    e.Handled = true;
                }
            }
            else if (VerticalScrollMode != ScrollMode.Disabled
                     && VerticalScrollBarVisibility != ScrollBarVisibility.Disabled)
            {
                if (ScrollInfo != null)
                {
                    // A negative delta scrolls down and a positive one scrolls up, mirroring the
                    // horizontal mapping above.
                    if (e.Delta < 0)
                    {
                        ScrollInfo.MouseWheelDown();
                    }
                    else
                    {
                        ScrollInfo.MouseWheelUp();
                    }
                }

                e.Handled = true;
            }
        }
    }
}
