/*
 * Hosts two ISemanticZoomInformation views, one zoomed in and one zoomed out, and switches between
 * them through the IsZoomedInViewActive property. The ZoomIn and ZoomOut routed commands, the
 * template's zoom-out button, a click on a zoomed-out item and a tapped group header all end by
 * setting that property. Its change callback then moves the control to the matching visual state.
 * Visual states are applied only after OnApplyTemplate has set _isTemplateApplied, so changes made
 * earlier are picked up when the template arrives. Assigning either view sets that view's owner
 * and flags and hooks the events the control listens to.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
    public sealed class SemanticZoom : Control
    {
        /// <summary>
        /// Stays false until the first OnApplyTemplate. ApplyTemplate returns early while it is
        /// false, since there are no template states to go to before then.
        /// </summary>
        private bool _isTemplateApplied;
        private ButtonBase _zoomOutButton;

        public SemanticZoom()
        {
        }

        static SemanticZoom()
        {
            // IsZoomedInViewActive, IsZoomOutButtonEnabled and CanChangeViews all default to true,
            // and both views default to null. Only the two views and IsZoomedInViewActive have
            // change callbacks.
            ZoomedOutViewProperty = DependencyProperty.Register("ZoomedOutView", typeof(ISemanticZoomInformation), typeof(SemanticZoom), new PropertyMetadata(null, ZoomedOutViewPropertyChanged));
            ZoomedInViewProperty = DependencyProperty.Register("ZoomedInView", typeof(ISemanticZoomInformation), typeof(SemanticZoom), new PropertyMetadata(null, ZoomedInViewPropertyChanged));
            IsZoomedInViewActiveProperty = DependencyProperty.Register("IsZoomedInViewActive", typeof(bool), typeof(SemanticZoom), new PropertyMetadata(true, IsZoomedInViewActivePropertyChanged));
            IsZoomOutButtonEnabledProperty = DependencyProperty.Register("IsZoomOutButtonEnabled", typeof(bool), typeof(SemanticZoom), new PropertyMetadata(true));
            CanChangeViewsProperty = DependencyProperty.Register("CanChangeViews", typeof(bool), typeof(SemanticZoom), new PropertyMetadata(true));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(SemanticZoom), new FrameworkPropertyMetadata(typeof(SemanticZoom)));

            // Each command is created and stored in its static property inside the call, then
            // passed to CommandHelpers together with its execute and can-execute handlers.
            CommandHelpers.RegisterCommandHandler(typeof(SemanticZoom), ZoomIn = new RoutedCommand("ZoomIn", typeof(SemanticZoom)), ExecuteZoomInCommand, CanExecuteZoomInCommand);
            CommandHelpers.RegisterCommandHandler(typeof(SemanticZoom), ZoomOut = new RoutedCommand("ZoomOut", typeof(SemanticZoom)), ExecuteZoomOutCommand, CanExecuteZoomOutCommand);
        }

        public static RoutedCommand ZoomIn { get; private set; }

        private static void ExecuteZoomInCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var that = (SemanticZoom)sender;
            if (that != null)
            {
                that.ExecuteZoomInCommand(e.Parameter as GroupItem);
            }
        }

        private void ExecuteZoomInCommand(GroupItem item)
        {
        }

        private static void CanExecuteZoomInCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var that = (SemanticZoom)sender;
            if (that != null)
            {
                e.CanExecute = that.CanExecuteZoomInCommand(e.Parameter as GroupItem);
            }
        }

        /// <summary>
        /// The item is ignored: zoom-in is available only while the zoomed-out view is showing.
        /// </summary>
        private bool CanExecuteZoomInCommand(GroupItem item)
        {
            return !IsZoomedInViewActive;
        }

        public static RoutedCommand ZoomOut { get; private set; }

        private static void ExecuteZoomOutCommand(object sender, ExecutedRoutedEventArgs e)
        {
            var that = (SemanticZoom)sender;
            if (that != null)
            {
                that.ExecuteZoomOutCommand(e.Parameter as GroupItem);
            }
        }

        /// <summary>
        /// A parameter that is not a GroupItem arrives as null, and then nothing changes, even
        /// though CanExecute may have reported true. With a GroupItem, the zoomed-out view is
        /// scrolled to it if that view is a ListBox, and the zoomed-out view becomes active in
        /// either case.
        /// </summary>
        private void ExecuteZoomOutCommand(GroupItem item)
        {
            if (item != null)
            {
                var zoomedOutView = ZoomedOutView as ListBox;
                if (zoomedOutView != null)
                {
                    zoomedOutView.ScrollIntoView(item);
                }
                IsZoomedInViewActive = false;
            }
        }

        private static void CanExecuteZoomOutCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            var that = (SemanticZoom)sender;
            if (that != null)
            {
                e.CanExecute = that.CanExecuteZoomOutCommand(e.Parameter as GroupItem);
            }
        }

        private bool CanExecuteZoomOutCommand(GroupItem item)
        {
            return IsZoomedInViewActive;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Unhooking the previous button first keeps a re-applied template from leaving Click
            // wired to an old button or subscribed twice. The part is read with as Button, so a
            // ZoomOutButton part of any other ButtonBase type counts as absent.
            if (_zoomOutButton != null)
            {
                _zoomOutButton.Click -= ZoomOutButtonClick;
            }
            _zoomOutButton = GetTemplateChild("ZoomOutButton") as Button;
            if (_zoomOutButton != null)
            {
                _zoomOutButton.Click += ZoomOutButtonClick;
            }

            // The flag is set before the call so the gate in ApplyTemplate passes. Passing false
            // applies the current state without transitions when the template first appears.
            _isTemplateApplied = true;
            ApplyTemplate(false);
        }

        private void ZoomOutButtonClick(object sender, RoutedEventArgs e)
        {
            IsZoomedInViewActive = false;
        }

        private void ApplyTemplate(bool useTransitions = true)
        {
            if (!_isTemplateApplied)
            {
                return;
            }

            ApplyTemplateInternal(useTransitions);
        }

        /// <summary>
        /// Example: with IsZoomedInViewActive false and IsZoomOutButtonEnabled true, the control
        /// goes to ZoomOutView, with transitions if requested, and to ZoomOutButtonVisible without
        /// them. IsZoomOutButtonEnabled has no change callback, so its state is re-evaluated only
        /// here, which runs after a template is applied or when IsZoomedInViewActive changes.
        /// </summary>
        private void ApplyTemplateInternal(bool useTransitions)
        {
            VisualStateManager.GoToState(this, (IsZoomedInViewActive) ? "ZoomInView" : "ZoomOutView", useTransitions);
            // The zoom-out button is shown or hidden according to IsZoomOutButtonEnabled.
            VisualStateManager.GoToState(this, (IsZoomOutButtonEnabled) ? "ZoomOutButtonVisible" : "ZoomOutButtonHidden", false);
        }

        public static readonly DependencyProperty ZoomedOutViewProperty;

        public ISemanticZoomInformation ZoomedOutView
        {
            get { return (ISemanticZoomInformation)GetValue(ZoomedOutViewProperty); }
            set { SetValue(ZoomedOutViewProperty, value); }
        }

        private static void ZoomedOutViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SemanticZoom)sender).OnZoomedOutViewChanged((ISemanticZoomInformation)args.OldValue, (ISemanticZoomInformation)args.NewValue);
        }

        /// <summary>
        /// The old view loses its owner and its ItemClick handler, so it can no longer switch this
        /// control. The new view's flags are the inverse of IsZoomedInViewActive, since the
        /// zoomed-out view is active exactly when the zoomed-in one is not. These flags are set
        /// only here.
        /// </summary>
        private void OnZoomedOutViewChanged(ISemanticZoomInformation oldItem, ISemanticZoomInformation newItem)
        {
            if (oldItem != null)
            {
                oldItem.SemanticZoomOwner = null;
                var oldListBase = oldItem as ListViewBase;
                if (oldListBase != null)
                {
                    oldListBase.ItemClick -= OnZoomedOutItemClick;
                }
            }

            if (newItem != null)
            {
                newItem.SemanticZoomOwner = this;
                newItem.IsZoomedInView = !IsZoomedInViewActive;
                newItem.IsActiveView = !IsZoomedInViewActive;

                var newListBase = newItem as ListViewBase;
                // Selection is turned off and item clicks are enabled, so a tap raises ItemClick
                // and reaches OnZoomedOutItemClick.
                if (newListBase != null)
                {
                    newListBase.SelectionMode = ListViewSelectionMode.None;
                    newListBase.IsItemClickEnabled = true;
                    newListBase.ItemClick += OnZoomedOutItemClick;
                }
            }
        }

        /// <summary>
        /// Scrolling happens only when a CollectionViewGroup is clicked and the zoomed-in view is a
        /// ListBox. The ItemCount check keeps an empty group from indexing Items[0]. The zoomed-in
        /// view becomes active for any clicked item.
        /// </summary>
        private void OnZoomedOutItemClick(object sender, ItemClickEventArgs e)
        {
            var group = e.ClickedItem as CollectionViewGroup;
            if (group != null)
            {
                var listBox = ZoomedInView as ListBox;
                if (listBox != null)
                {
                    if (group.ItemCount > 0)
                    {
                        listBox.ScrollIntoView(group.Items[0]);
                    }
                    listBox.ScrollIntoView(group);
                }
            }

            IsZoomedInViewActive = true;
        }

        public static readonly DependencyProperty ZoomedInViewProperty;

        public ISemanticZoomInformation ZoomedInView
        {
            get { return (ISemanticZoomInformation)GetValue(ZoomedInViewProperty); }
            set { SetValue(ZoomedInViewProperty, value); }
        }

        private static void ZoomedInViewPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((SemanticZoom)sender).OnZoomedInViewChanged((ISemanticZoomInformation)args.OldValue, (ISemanticZoomInformation)args.NewValue);
        }

        /// <summary>
        /// Works like OnZoomedOutViewChanged, but the flags are not inverted. A ListViewBase that
        /// is already loaded goes to AttachScrollViewer at once; otherwise that call waits for its
        /// Loaded event.
        /// </summary>
        private void OnZoomedInViewChanged(ISemanticZoomInformation oldItem, ISemanticZoomInformation newItem)
        {
            if (oldItem != null)
            {
                oldItem.SemanticZoomOwner = null;
            }

            if (newItem != null)
            {
                newItem.SemanticZoomOwner = this;
                newItem.IsZoomedInView = IsZoomedInViewActive;
                newItem.IsActiveView = IsZoomedInViewActive;

                var newListBase = newItem as ListViewBase;
                if (newListBase != null)
                {
                    if (newListBase.IsLoaded)
                    {
                        AttachScrollViewer(newListBase);
                    }
                    else
                    {
                        newListBase.Loaded += OnListBaseLoaded;
                    }
                }
            }
        }

        private void OnListBaseLoaded(object sender, RoutedEventArgs e)
        {
            var newItem = (ListViewBase)sender;
            // Unsubscribing first means this handler runs only once for each subscription made in
            // OnZoomedInViewChanged.
            newItem.Loaded -= OnListBaseLoaded;
            AttachScrollViewer(newItem);
        }

        private void AttachScrollViewer(ListViewBase newItem)
        {
        }

        /// <summary>
        /// Throws InvalidCastException when item is not a GroupItem. Scrolls the zoomed-out view to
        /// the group header if that view is a ListBox, switches to the zoomed-out view and returns
        /// true.
        /// </summary>
        private bool OnZoomedInItemTapped(UIElement item)
        {
            var groupHeaderContainer = (GroupItem)item;
            var zoomedOutView = ZoomedOutView as ListBox;
            if (zoomedOutView != null)
            {
                zoomedOutView.ScrollIntoView(groupHeaderContainer);
            }
            IsZoomedInViewActive = false;
            return true;
        }

        public event SemanticZoomViewChangedEventHandler ViewChangeCompleted;

        public event SemanticZoomViewChangedEventHandler ViewChangeStarted;

        public static readonly DependencyProperty IsZoomedInViewActiveProperty;

        public bool IsZoomedInViewActive
        {
            get { return (bool)GetValue(IsZoomedInViewActiveProperty); }
            set { SetValue(IsZoomedInViewActiveProperty, value); }
        }

        private static void IsZoomedInViewActivePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var that = (SemanticZoom)sender;
            // Passing true makes switches animate once the template is applied. Before that,
            // ApplyTemplate ignores the call.
            that.ApplyTemplate(true);
        }

        public static readonly DependencyProperty IsZoomOutButtonEnabledProperty;

        public bool IsZoomOutButtonEnabled
        {
            get { return (bool)GetValue(IsZoomOutButtonEnabledProperty); }
            set { SetValue(IsZoomOutButtonEnabledProperty, value); }
        }

        public static readonly DependencyProperty CanChangeViewsProperty;

        public bool CanChangeViews
        {
            get { return (bool)GetValue(CanChangeViewsProperty); }
            set { SetValue(CanChangeViewsProperty, value); }
        }

        /// <summary>
        /// Depth-first, pre-order search returning the first element, element itself included,
        /// whose type equals type or derives from it. Returns null if element is null or nothing
        /// matches. FrameworkElements have their template applied first so templated children exist
        /// before they are counted. Example: searching a ListBox for ScrollViewer walks into its
        /// template and returns the first ScrollViewer found. A child that is not a Visual becomes
        /// null through the as cast, so that branch yields null.
        /// </summary>
        public static Visual GetDescendantByType(Visual element, Type type)
        {
            if (element == null)
            {
                return null;
            }
            if (element.GetType() == type || element.GetType().IsSubclassOf(type))
            {
                return element;
            }
            Visual foundElement = null;
            if (element is FrameworkElement)
            {
                (element as FrameworkElement).ApplyTemplate();
            }
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foundElement = GetDescendantByType(VisualTreeHelper.GetChild(element, i) as Visual, type);
                if (foundElement != null)
                {
                    break;
                }
            }
            return foundElement;
        }
    }
}
