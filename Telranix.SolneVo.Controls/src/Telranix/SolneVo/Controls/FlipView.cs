/*
 * Shows one selected item at a time and steps the selection with four routed commands, recording
 * the direction of each step so the template can animate it. The static constructor pairs Left,
 * Right, Up and Down with handlers whose can-execute checks allow Left/Right only when horizontal
 * and Up/Down only when vertical, each stopping at the list's ends. Executing a command moves
 * SelectedIndex. OnSelectionChanged then sets _pivot from the old and new index and, once
 * OnApplyTemplate has set _isApplied, moves the visual state to that pivot's name.
 */
using Telranix.SolneVo.Controls.Helpers;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telranix.SolneVo.Controls
{
    public class FlipView : Selector
    {
        /// <summary>
        /// False until OnApplyTemplate runs. UpdateVisualState and OnSelectionChanged skip
        /// VisualStateManager calls while it is false, and OnApplyTemplate then shows the pivot
        /// reached so far without animation.
        /// </summary>
        private bool _isApplied;

        /// <summary>
        /// Direction of the latest one-for-one selection step. Its enum member name (Center, Left,
        /// Right, Top or Bottom) is used directly as the visual state name.
        /// </summary>
        private PivotPosition _pivot = PivotPosition.Center;

        public bool UseSystemFocusVisuals
        {
            get
            {
                return (bool)GetValue(UseSystemFocusVisualsProperty);
            }
            set
            {
                SetValue(UseSystemFocusVisualsProperty, value);
            }
        }

        public static readonly DependencyProperty UseSystemFocusVisualsProperty = DependencyProperty.Register("UseSystemFocusVisuals", typeof(bool), typeof(FlipView), new PropertyMetadata(false));

        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)GetValue(CornerRadiusProperty);
            }
            set
            {
                SetValue(CornerRadiusProperty, value);
            }
        }

        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(FlipView), new PropertyMetadata(default(CornerRadius)));

        public Orientation Orientation
        {
            get
            {
                return (Orientation)GetValue(OrientationProperty);
            }
            set
            {
                SetValue(OrientationProperty, value);
            }
        }

        /// <summary>
        /// Orientation decides which command pair can execute and whether a step's pivot is
        /// Left/Right or Top/Bottom. Changes are passed to the overridable OnOrientationChanged.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(FlipView), new PropertyMetadata(Orientation.Horizontal, new PropertyChangedCallback(OnOrientationPropertyChanged)));

        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FlipView)d).OnOrientationChanged((Orientation)e.OldValue, (Orientation)e.NewValue);
        }

        /// <summary>
        /// Empty hook for subclasses. The can-execute checks read Orientation on every call, so
        /// they pick up a new value without anything here.
        /// </summary>
        protected virtual void OnOrientationChanged(Orientation oldValue, Orientation newValue)
        {
        }

        static FlipView()
        {
            // Makes the theme style keyed by typeof(FlipView) apply instead of Selector's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView), new FrameworkPropertyMetadata(typeof(FlipView)));
            // Each command is paired with its executed and can-execute handler for the FlipView
            // type, and the handlers cast the sender to FlipView.
            CommandHelpers.RegisterCommandHandler(typeof(FlipView), Left, new ExecutedRoutedEventHandler(LeftExecuted), new CanExecuteRoutedEventHandler(LeftCanExecute));
            CommandHelpers.RegisterCommandHandler(typeof(FlipView), Up, new ExecutedRoutedEventHandler(UpExecuted), new CanExecuteRoutedEventHandler(UpCanExecute));
            CommandHelpers.RegisterCommandHandler(typeof(FlipView), Right, new ExecutedRoutedEventHandler(RightExecuted), new CanExecuteRoutedEventHandler(RightCanExecute));
            CommandHelpers.RegisterCommandHandler(typeof(FlipView), Down, new ExecutedRoutedEventHandler(DownExecuted), new CanExecuteRoutedEventHandler(DownCanExecute));
        }

        public static RoutedCommand Left
        {
            get;
            private set;
        } = new RoutedCommand("Left", typeof(FlipView));

        private static void LeftExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                flipView.OnLeft();
            }
        }

        protected virtual void OnLeft()
        {
            // Steps back one item and wraps to the last when below zero: with 5 items, index 0
            // gives -1 and so 4. With nothing selected (-1) it also lands on the last item, and
            // with no items it sets -1.
            int previousIndex = base.SelectedIndex - 1;
            if (previousIndex < 0)
            {
                previousIndex = base.Items!.Count - 1;
            }
            base.SelectedIndex = previousIndex;
        }

        private static void LeftCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                e.CanExecute = flipView.CanGoLeft();
            }
        }

        /// <summary>
        /// Left is enabled only in horizontal mode when there is an item before the current one. At
        /// index 0, or with nothing selected (-1), it is disabled.
        /// </summary>
        private bool CanGoLeft()
        {
            return Orientation == Orientation.Horizontal && base.SelectedIndex > 0;
        }

        public static RoutedCommand Up
        {
            get;
            private set;
        } = new RoutedCommand("Up", typeof(FlipView));

        private static void UpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                flipView.OnUp();
            }
        }

        protected virtual void OnUp()
        {
            // Uses the same step-back-and-wrap rule as OnLeft; only the can-execute check differs.
            int previousIndex = base.SelectedIndex - 1;
            if (previousIndex < 0)
            {
                previousIndex = base.Items!.Count - 1;
            }
            base.SelectedIndex = previousIndex;
        }

        private static void UpCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                e.CanExecute = flipView.CanGoUp();
            }
        }

        private bool CanGoUp()
        {
            // Vertical counterpart of CanGoLeft.
            return Orientation == Orientation.Vertical && base.SelectedIndex > 0;
        }

        public static RoutedCommand Right
        {
            get;
            private set;
        } = new RoutedCommand("Right", typeof(FlipView));

        private static void RightExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                flipView.OnRight();
            }
        }

        protected virtual void OnRight()
        {
            // Steps forward and wraps to the first item past the end: with 5 items, index 4 gives
            // 5, which is >= 5, so 0. With nothing selected (-1) it becomes 0.
            int nextIndex = base.SelectedIndex + 1;
            if (nextIndex >= base.Items!.Count)
            {
                nextIndex = 0;
            }
            base.SelectedIndex = nextIndex;
        }

        private static void RightCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                e.CanExecute = flipView.CanGoRight();
            }
        }

        private bool CanGoRight()
        {
            // Disabled on the last item: with 5 items, index 4 is not < 4.
            return Orientation == Orientation.Horizontal && base.SelectedIndex < base.Items!.Count - 1;
        }

        public static RoutedCommand Down
        {
            get;
            private set;
        } = new RoutedCommand("Down", typeof(FlipView));

        private static void DownExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                flipView.OnDown();
            }
        }

        protected virtual void OnDown()
        {
            // Uses the same step-forward-and-wrap rule as OnRight.
            int nextIndex = base.SelectedIndex + 1;
            if (nextIndex >= base.Items!.Count)
            {
                nextIndex = 0;
            }
            base.SelectedIndex = nextIndex;
        }

        private static void DownCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            FlipView flipView = (FlipView)sender;
            if (flipView != null)
            {
                e.CanExecute = flipView.CanGoDown();
            }
        }

        private bool CanGoDown()
        {
            // Vertical counterpart of CanGoRight.
            return Orientation == Orientation.Vertical && base.SelectedIndex < base.Items!.Count - 1;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _isApplied = true;
            // Passing animate false makes the first appearance jump straight to the current pivot
            // state instead of playing a transition.
            UpdateVisualState(animate: false);
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // An item that already is a FlipViewItem serves as its own container. Any other item
            // is wrapped in a new FlipViewItem from GetContainerForItemOverride.
            return item is FlipViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new FlipViewItem();
        }

        private void UpdateVisualState(bool animate = true)
        {
            if (_isApplied)
            {
                // The state name is the enum member name of _pivot, so the template's visual
                // states must carry those names.
                VisualStateManager.GoToState(this, _pivot.ToString(), animate);
            }
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // Only a one-for-one swap has a direction. An initial selection (nothing removed) or a
            // cleared selection (nothing added) falls through to Center.
            if (e.RemovedItems.Count == 1 && e.AddedItems.Count == 1)
            {
                // Both indexes are looked up in Items after the change. A removed item that is no
                // longer in the list gives -1, which counts as lower than every index.
                int oldIndex = base.Items!.IndexOf(e.RemovedItems[0]);
                int newIndex = base.Items!.IndexOf(e.AddedItems[0]);
                if (_isApplied)
                {
                    // Passing through Updating first lets the pivot state be entered again when
                    // two steps go the same way, since going to the current state changes nothing.
                    VisualStateManager.GoToState(this, "Updating", false);
                }
                if (Orientation == Orientation.Horizontal)
                {
                    // A move to a higher index pivots Right: 2 to 3 gives Right, and 3 to 2 gives
                    // Left. Equal indexes also give Left.
                    _pivot = ((oldIndex < newIndex) ? PivotPosition.Right : PivotPosition.Left);
                }
                else
                {
                    // A move to a higher index pivots Bottom; any other move pivots Top.
                    _pivot = ((oldIndex < newIndex) ? PivotPosition.Bottom : PivotPosition.Top);
                }
                UpdateVisualState(animate: true);
            }
            else
            {
                _pivot = PivotPosition.Center;
                UpdateVisualState(animate: true);
            }
        }
    }
}
