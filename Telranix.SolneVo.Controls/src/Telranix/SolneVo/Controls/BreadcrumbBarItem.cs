/*
 * Acts as the container for each breadcrumb and drives three visual state groups. The groups are
 * overflow versus inline placement, last versus default position, and disabled, pressed,
 * pointer-over or normal interaction. Changes arrive from a pressed-state callback, the IsLast and
 * IsEnabled property callbacks and visual parent changes, and all of them go through
 * UpdateVisualState. That method does nothing until OnApplyTemplate has run, so no state is
 * applied before the template exists. Clicks on the template's PART_ItemButton are forwarded to
 * the BreadcrumbBar set through SetParent.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
    public class BreadcrumbBarItem : ContentControl
    {
        /// <summary>
        /// BreadcrumbBar sets this when it prepares the container and clears it when it clears the
        /// container; while it is null, button clicks are ignored.
        /// </summary>
        private BreadcrumbBar _parent;
        private bool _isEarlyInTemplateInit = true;
        /// <summary>
        /// Set in OnVisualParentChanged; it chooses between the EllipsisDropDown and Inline states.
        /// </summary>
        private bool _isOnOverflowPanel = false;
        private Button _itemButton;
        private static readonly DependencyPropertyKey IsPressedPropertyKey = DependencyProperty.RegisterReadOnly("IsPressed", typeof(bool), typeof(BreadcrumbBarItem), new PropertyMetadata(false));
        public static readonly DependencyProperty IsPressedProperty = IsPressedPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey IsLastPropertyKey = DependencyProperty.RegisterReadOnly("IsLast", typeof(bool), typeof(BreadcrumbBarItem), new PropertyMetadata(false, OnVisualPropertyChanged));
        public static readonly DependencyProperty IsLastProperty = IsLastPropertyKey.DependencyProperty;

        internal void SetParent(BreadcrumbBar parent)
        {
            _parent = parent;
        }

        public BreadcrumbBarItem()
        {
            //Value of TemplatedParent becomes available after base constructor is called.
            //Need to override value of _isEarlyInTemplateInit in this constructor, telling UpdateVisualState not to trigger prematurely.
            _isEarlyInTemplateInit = true;

            // CommonStatesHelper reports pressed changes through OnIsPressedChanged, which is the
            // only place that writes IsPressed.
            CommonStatesHelper.SetIsPressedChangeAction(this, OnIsPressedChanged);
        }

        private void OnIsPressedChanged(UIElement element, bool isPressed)
        {
            IsPressed = isPressed;
            UpdateVisualState();
        }

        /// <summary>
        /// True when the user is pressing on this item
        /// </summary>
        public bool IsPressed
        {
            get => (bool)GetValue(IsPressedProperty);
            private set => SetValue(IsPressedPropertyKey, value);
        }

        static BreadcrumbBarItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbBarItem), new FrameworkPropertyMetadata(typeof(BreadcrumbBarItem)));
            // A change to IsEnabled refreshes the visual state, so the item enters or leaves the
            // Disabled state.
            UIElement.IsEnabledProperty.OverrideMetadata(typeof(BreadcrumbBarItem), new FrameworkPropertyMetadata((dependencyObject, e) => OnVisualPropertyChanged(dependencyObject, e)));
        }

        /// <summary>
        /// Finds the owning bar from the logical Parent: the bar itself, or the TemplatedParent of
        /// either panel type; any other parent gives null.
        /// </summary>
        private BreadcrumbBar GetBreadcrumbBar()
        {
            if (Parent is BreadcrumbBar bar)
                return bar;

            if (Parent is BreadcrumbBarPanel panel)
                return panel.TemplatedParent as BreadcrumbBar;

            if (Parent is BreadcrumbBarOverflowPanel overflow)
                return overflow.TemplatedParent as BreadcrumbBar;

            return null;
        }

        /// <summary>
        /// True when this item is last of the BreadcrumbBar,
        /// which usually represents the currently selected location
        /// </summary>
        public bool IsLast
        {
            get => (bool)GetValue(IsLastProperty);
            internal set => SetValue(IsLastPropertyKey, value);
        }

        protected virtual void ChangeVisualState(bool useTransitions)
        {
            VisualStateManager.GoToState(this, _isOnOverflowPanel ? "EllipsisDropDown" : "Inline", useTransitions);
            VisualStateManager.GoToState(this, IsLast ? "LastItem" : "Default", useTransitions);
            // The order of precedence is disabled, then pressed, then pointer over; an enabled
            // item that is both pressed and hovered goes to Pressed.
            VisualStateManager.GoToState(this, !IsEnabled ? "Disabled" : IsPressed
                ? "Pressed"
                : IsMouseOver
                    ? "PointerOver"
                    : "Normal", useTransitions);
        }

        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            //Update all items on the old parent
            if (oldParent != null && oldParent is BreadcrumbBarOverflowPanel)
            {
                // Items left behind on the old overflow panel refresh their states.
                foreach (var child in (oldParent as BreadcrumbBarOverflowPanel).Children)
                {
                    (child as BreadcrumbBarItem)?.UpdateVisualState();
                }
            }

            var wasOverflow = false;
            if (VisualParent != null && VisualParent is BreadcrumbBarOverflowPanel)
            {
                //Update this panel's state
                foreach (var child in (VisualParent as BreadcrumbBarOverflowPanel).Children)
                {
                    (child as BreadcrumbBarItem)?.UpdateVisualState();
                }
                wasOverflow = true;
            }

            //Update this element
            _isOnOverflowPanel = wasOverflow;
            // The flag must be set before this call, because the loop above refreshed this item
            // using its previous placement.
            UpdateVisualState();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            //Supress triggering of UpdateVisualState until OnApplyTemplate is finished
            if (_itemButton != null)
            {
                // Unhooking first keeps the handler from being attached twice if the same button
                // is found again.
                _itemButton.Click -= OnButtonClicked;
            }

            _itemButton = GetTemplateChild("PART_ItemButton") as Button;

            if (_itemButton != null)
            {
                _itemButton.Click += OnButtonClicked;
            }

            // Clearing the guard turns updates on; the first update runs without transitions, so
            // the initial state shows at once.
            _isEarlyInTemplateInit = false;
            UpdateVisualState(false);
        }

        private void OnButtonClicked(object sender, RoutedEventArgs e)
        {
            // Nothing happens when the item is not attached to a bar.
            _parent?.RaiseItemClicked(this);
        }

        protected void UpdateVisualState(bool useTransitions = true)
        {
            if (!_isEarlyInTemplateInit)
            {
                ChangeVisualState(useTransitions);
            }
        }

        /// <summary>
        /// Shared callback for IsLast and the IsEnabled override; both are registered for this
        /// type, so the cast holds.
        /// </summary>
        protected static void OnVisualPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BreadcrumbBarItem)d).UpdateVisualState();
        }
    }
}
