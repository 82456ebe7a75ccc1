using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// A checkable button that owns a flyout: while it stays checked, a further click opens or
    /// closes the flyout through IsFlyoutOpen, and the chevron visual state follows both IsChecked
    /// and IsFlyoutOpen.
    /// </summary>
    public class ToolButton : RadioButton
    {
        /// <summary>
        /// Stays false until the template has been applied, so the visual-state updates that
        /// property callbacks fire during construction or template loading are skipped instead of
        /// targeting template parts that don't exist yet.
        /// </summary>
        private bool m_initializationCompleted;

        public static readonly DependencyProperty IsChevronVisibleProperty =
            DependencyProperty.Register("IsChevronVisible", typeof(bool), typeof(ToolButton), new PropertyMetadata(defaultValue: true));

        /// <summary>
        /// A change of flyout only refreshes the visual state; it neither opens the new flyout nor
        /// closes the old one, even when IsFlyoutOpen is true.
        /// </summary>
        public static readonly DependencyProperty FlyoutProperty =
            DependencyProperty.Register("Flyout", typeof(FlyoutBase), typeof(ToolButton), new PropertyMetadata(defaultValue: null, OnFlyoutPropertyChanged));

        public static readonly DependencyProperty PreferredFlyoutPlacementProperty =
            DependencyProperty.Register("PreferredFlyoutPlacement", typeof(FlyoutPlacementMode), typeof(ToolButton), new PropertyMetadata(defaultValue: FlyoutPlacementMode.Auto));

        public static readonly DependencyProperty IsFlyoutOpenProperty =
            DependencyProperty.Register("IsFlyoutOpen", typeof(bool), typeof(ToolButton), new PropertyMetadata(defaultValue: false, OnIsFlyoutOpenPropertyChanged));

        /// <summary>
        /// Static constructor of the class
        /// </summary>
        static ToolButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolButton), new FrameworkPropertyMetadata(typeof(ToolButton)));
            // handledEventsToo makes sure the suppression still runs when another handler has
            // already marked the opening event as handled.
            EventManager.RegisterClassHandler(typeof(ToolButton), ContextMenuService.ContextMenuOpeningEvent, new ContextMenuEventHandler(IgnoreContextMenu), handledEventsToo: true);
        }

        /// <summary>
        ///  Gets or sets whether the drop-down indicator is visible
        /// </summary>
        public bool IsChevronVisible
        {
            get { return (bool)GetValue(IsChevronVisibleProperty); }
            set { SetValue(IsChevronVisibleProperty, value); }
        }

        private static void IgnoreContextMenu(object sender, ContextMenuEventArgs args)
        {
            // Prevent the context menu from opening when the toggle button is right clicked.
            args.Handled = true;
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Reset first so that anything fired while the base template is applied doesn't run
            // the visual-state logic against a template only partly built.
            m_initializationCompleted = false;
            base.OnApplyTemplate();
            m_initializationCompleted = true;
            // No transitions here so the first state shows at once rather than animating in from
            // the template's default.
            UpdateVisualStates(useTransitions: false);
        }

        private void UpdateVisualStates(bool useTransitions = true)
        {
            if (!m_initializationCompleted)
            {
                return;
            }

            ChangeVisualStates(useTransitions);
        }

        /// <summary>
        /// Change the visual state of the current control.
        /// </summary>
        /// <param name="useTransitions">Use transitions to change the visual state.</param>
        protected virtual void ChangeVisualStates(bool useTransitions)
        {
            // The chevron only shows while the button is checked; an unchecked button always shows
            // ChevronHidden, whatever IsChevronVisible or IsFlyoutOpen say.
            if (IsChevronVisible && IsChecked == true)
            {
                VisualStateManager.GoToState(this, IsFlyoutOpen ? "ChevronVisibleOpen" : "ChevronVisibleClosed", useTransitions);
            }
            else
            {
                VisualStateManager.GoToState(this, "ChevronHidden", useTransitions);
            }
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            base.OnChecked(e);
            UpdateVisualStates();
        }

        protected override void OnUnchecked(RoutedEventArgs e)
        {
            base.OnUnchecked(e);
            UpdateVisualStates();
        }

        /// <summary>
        /// Gets or sets the flyout to be opened when the <see cref="ToolButton"/> is checked
        /// </summary>
        public FlyoutBase Flyout
        {
            get { return (FlyoutBase)GetValue(FlyoutProperty); }
            set { SetValue(FlyoutProperty, value); }
        }

        private static void OnFlyoutPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ToolButton button = (ToolButton)sender;
            button.OnFlyoutChanged((FlyoutBase)args.OldValue, (FlyoutBase)args.NewValue);
        }

        protected virtual void OnFlyoutChanged(FlyoutBase oldValue, FlyoutBase newValue)
        {
            // Make sure the flyout has the correct visual state
            UpdateVisualStates();
        }

        /// <summary>
        /// Gets or sets the flyout's placement mode
        /// </summary>
        public FlyoutPlacementMode PreferredFlyoutPlacement
        {
            get { return (FlyoutPlacementMode)GetValue(PreferredFlyoutPlacementProperty); }
            set { SetValue(PreferredFlyoutPlacementProperty, value); }
        }

        /// <summary>
        /// Called when left button is clicked
        /// </summary>
        protected override void OnClick()
        {
            // Captured before base.OnClick because the base call may change IsChecked, and the
            // toggle below must only happen when the button was already checked.
            bool checkedWhenClicked = IsChecked == true;
            base.OnClick();

            // If the toggle button is already checked, and was checked when clicked, clicking the button should
            // toggle the flyout state instead of clearing the button's IsChecked state.
            // This ensures flyout can be closed by clicking the toggle button. Behavior is different if the
            // IsChecked state changed since the click occurred - in that case we just want to leave us checked.
            if (checkedWhenClicked && Flyout is not null)
            {
                IsFlyoutOpen = !IsFlyoutOpen;
            }
        }

        private void CloseFlyout()
        {
            if (Flyout != null)
            {
                Flyout.IsOpen = false;
            }
        }

        private void OpenFlyout()
        {
            if (Flyout != null)
            {
                Flyout.PlacementTarget = this;
                // The button's placement is copied only when it was set locally on the button and
                // the flyout has no local CustomPlacement of its own, so a placement set directly
                // on the flyout wins and the button's Auto default never overrides anything.
                if (ReadLocalValue(PreferredFlyoutPlacementProperty) != DependencyProperty.UnsetValue && Flyout.ReadLocalValue(FlyoutBase.CustomPlacementProperty) == DependencyProperty.UnsetValue)
                {
                    Flyout.CustomPlacement = PreferredFlyoutPlacement;
                }
                // The handler unsubscribes itself on close, so each open adds exactly one
                // subscription and repeated open and close cycles don't stack handlers.
                Flyout.Closed += OnFlyoutClosed;
                Flyout.IsOpen = true;
            }
        }

        private void OnFlyoutClosed(object? sender, RoutedEventArgs e)
        {
            // Detaches from the flyout that raised the event, which may no longer be the current
            // Flyout if it was replaced or cleared while it was open.
            if (sender is FlyoutBase flyout)
            {
                flyout.Closed -= OnFlyoutClosed;
            }
            // Keeps IsFlyoutOpen in sync when the flyout closes on its own, for example on a click
            // outside it; the resulting CloseFlyout call then finds it already closed.
            IsFlyoutOpen = false;
        }

        /// <summary>
        /// Gets or sets a value that indicates whether the flyout is open
        /// </summary>
        public bool IsFlyoutOpen
        {
            get { return (bool)GetValue(IsFlyoutOpenProperty); }
            set { SetValue(IsFlyoutOpenProperty, value); }
        }

        private static void OnIsFlyoutOpenPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ToolButton button = (ToolButton)sender;
            button.OnIsFlyoutOpenChanged((bool)args.OldValue, (bool)args.NewValue);
        }

        /// <summary>
        /// Runs on every real change of IsFlyoutOpen, whether it came from a click, from a binding
        /// or from the flyout closing.
        /// </summary>
        protected virtual void OnIsFlyoutOpenChanged(bool oldValue, bool newValue)
        {
            if (newValue)
            {
                OpenFlyout();
            }
            else
            {
                CloseFlyout();
            }

            UpdateVisualStates();
        }
    }
}
