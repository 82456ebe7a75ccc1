/*
 * A WPF control that links two ListBoxes: an index list of CollectionViewGroup entries and an item
 * list. When the item selection changes and UpdateIndexOnItemChange is true, the control selects
 * the index group that contains the selected item. Each index selection change refreshes the
 * visual state, and the add button is only visible while the first group is selected. The
 * class-wide AddItemCommand is routed to a virtual hook that raises the bubbling AddItemClicked
 * event. Visual state changes are held back from construction until the template is applied.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls
{
    public class IndexedList : Control
    {
        /// <summary>
        /// Set in the constructor and cleared in OnApplyTemplate, so GoToState is not attempted
        /// before the template, which holds the visual states, is in place.
        /// </summary>
        protected bool VisualStateChangeSuspended;

        public static readonly RoutedEvent AddItemClickedEvent = EventManager.RegisterRoutedEvent("AddItemClicked",
            RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(IndexedList));

        public static readonly DependencyProperty UpdateIndexOnItemChangeProperty =
            DependencyProperty.Register("UpdateIndexOnItemChange", typeof(bool), typeof(IndexedList),
                new PropertyMetadata(true));


        public static readonly DependencyProperty IndexViewProperty = DependencyProperty.Register("IndexView",
            typeof(ListBox), typeof(IndexedList),
            new PropertyMetadata(null, IndexViewPropertyChanged));


        public static readonly DependencyProperty ItemViewProperty = DependencyProperty.Register("ItemView",
            typeof(ListBox), typeof(IndexedList),
            new PropertyMetadata(null,
                ItemViewPropertyChanged));


        public static readonly DependencyProperty AutoHideAddButtonProperty =
            DependencyProperty.Register("AutoHideAddButton", typeof(bool), typeof(IndexedList),
                new PropertyMetadata(true));


        public static readonly DependencyProperty IsAddButtonVisibleProperty =
            DependencyProperty.Register("IsAddButtonVisible", typeof(bool), typeof(IndexedList),
                new PropertyMetadata(true, null));

        // Using a DependencyProperty as the backing store for GroupStyle.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty GroupStyleProperty =
            DependencyProperty.Register("GroupStyle", typeof(GroupStyle), typeof(IndexedList),
                new PropertyMetadata(null, GroupStyleChanged));


        private static RoutedCommand _addItemCommand;


        /// <summary>
        /// Runs once per type, so the command and its execute and can-execute handlers are shared
        /// by every IndexedList instance.
        /// </summary>
        static IndexedList()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IndexedList),
                new FrameworkPropertyMetadata(typeof(IndexedList)));
            _addItemCommand = new RoutedCommand("AddItemCommand", typeof(IndexedList));
            CommandHelpers.RegisterCommandHandler(typeof(IndexedList),
                _addItemCommand,
                ExecuteAddItemCommand,
                CanExecuteAddItem
            );
        }

        public IndexedList()
        {
            VisualStateChangeSuspended = true;
        }

        /// <summary>
        /// The flag is cleared only after base.OnApplyTemplate, and the first state is applied
        /// without transitions so it shows at once instead of animating in.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            VisualStateChangeSuspended = false;
            UpdateVisualState(false);
        }

        protected void UpdateVisualState(bool useTransitions = true)
        {
            if (!VisualStateChangeSuspended)
            {
                ChangeVisualState(useTransitions);
            }
        }

        /// <summary>
        /// With IndexView.SelectedIndex 0 the state is AddButtonVisible. With -1 (no selection),
        /// any other index, or a null IndexView, the state is AddButtonCollapsed.
        /// </summary>
        protected virtual void ChangeVisualState(bool useTransitions)
        {
            var firstIndexSelected = IndexView != null && IndexView.SelectedIndex == 0;
            VisualStateManager.GoToState(this, firstIndexSelected ? "AddButtonVisible" : "AddButtonCollapsed",
                useTransitions);
        }

        public event RoutedEventHandler AddItemClicked
        {
            add { AddHandler(AddItemClickedEvent, value); }
            remove { RemoveHandler(AddItemClickedEvent, value); }
        }

        protected virtual void OnAddItemClicked()
        {
            RaiseEvent(new RoutedEventArgs(AddItemClickedEvent, this));
        }


        /// <summary>
        /// The backing field is assigned once in the static constructor, so every instance binds to
        /// the same command object.
        /// </summary>
        public static RoutedCommand AddItemCommand { get => _addItemCommand; private set => _addItemCommand = value; }

        /// <summary>
        /// The handler is registered for IndexedList, so the sender is the control itself.
        /// Execution goes through the virtual OnAddItemCommand, which by default only raises
        /// AddItemClicked.
        /// </summary>
        private static void ExecuteAddItemCommand(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            var s = (IndexedList)sender;
            s?.OnAddItemCommand();
        }

        protected virtual void OnAddItemCommand()
        {
            OnAddItemClicked();
        }

        /// <summary>
        /// A null sender leaves CanExecute at its default. Otherwise the virtual CanAddItemCommand
        /// decides; it returns true unless a subclass overrides it.
        /// </summary>
        private static void CanExecuteAddItem(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var s = (IndexedList)sender;
            if (s != null)
            {
                e.CanExecute = s.CanAddItemCommand();
            }
        }

        protected virtual bool CanAddItemCommand()
        {
            return true;
        }

        /// <summary>
        /// Defaults to true. It is read both when ItemView is assigned and on every later ItemView
        /// selection change.
        /// </summary>
        public bool UpdateIndexOnItemChange
        {
            get => (bool)GetValue(UpdateIndexOnItemChangeProperty);
            set => SetValue(UpdateIndexOnItemChangeProperty, value);
        }


        public ListBox IndexView { get => (ListBox)GetValue(IndexViewProperty);
            set => SetValue(IndexViewProperty, value);
        }

        private static void IndexViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IndexedList)d).OnIndexViewChanged((ListBox)e.OldValue, (ListBox)e.NewValue);
        }

        /// <summary>
        /// The old view's handler is removed before the new one is added, so swapping views never
        /// leaves two subscriptions. WeakEventManager keeps the ListBox's event from holding this
        /// control alive.
        /// </summary>
        protected virtual void OnIndexViewChanged(ListBox oldValue, ListBox newValue)
        {
            if (oldValue != null)
            {
                WeakEventManager<ListBox, SelectionChangedEventArgs>.RemoveHandler(oldValue, "SelectionChanged",
                    IndexViewSelectionChanged);
            }

            if (newValue != null)
            {
                WeakEventManager<ListBox, SelectionChangedEventArgs>.AddHandler(newValue, "SelectionChanged",
                    IndexViewSelectionChanged);
            }
        }

        private void IndexViewSelectionChanged(object ss, SelectionChangedEventArgs a)
        {
            UpdateVisualState();
        }


        public ListBox ItemView { get => (ListBox)GetValue(ItemViewProperty);
            set => SetValue(ItemViewProperty, value);
        }

        private static void ItemViewPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IndexedList)d).OnItemViewChanged((ListBox)e.OldValue, (ListBox)e.NewValue);
        }

        /// <summary>
        /// When a view is assigned, the group style is applied first, and the index is synced once
        /// to the view's current selection before the handler is attached for later changes.
        /// </summary>
        protected virtual void OnItemViewChanged(ListBox oldValue, ListBox newValue)
        {
            if (oldValue != null)
            {
                oldValue.SelectionChanged -= ItemViewSelectionChanged;
            }

            if (newValue != null)
            {
                SetGroupStyleToItemView();
                // This flag governs the sync done when ItemView is assigned and the one the
                // SelectionChanged handler below does on every later selection change.
                if (UpdateIndexOnItemChange)
                {
                    SelectGroupContainingSelectedElement();
                }

                newValue.SelectionChanged += ItemViewSelectionChanged;
            }
        }

        private void ItemViewSelectionChanged(object a, SelectionChangedEventArgs b)
        {
            if (UpdateIndexOnItemChange)
            {
                SelectGroupContainingSelectedElement();
            }
        }

        /// <summary>
        /// The foreach casts each IndexView item to CollectionViewGroup, so an index holding
        /// anything else throws InvalidCastException. The first group whose Items contain the
        /// selected item wins. If no group matches, IndexView keeps its selection. Setting
        /// SelectedItem raises IndexView's SelectionChanged, which updates the visual state. For
        /// example, selecting an item in the first group gives index 0, so the add button becomes
        /// visible.
        /// </summary>
        private void SelectGroupContainingSelectedElement()
        {
            if (IndexView != null && ItemView != null)
            {
                foreach (CollectionViewGroup g in IndexView.Items)
                {
                    if (g.Items.Contains(ItemView.SelectedItem))
                    {
                        IndexView.SelectedItem = g;
                        return;
                    }
                }
            }
        }

        public bool AutoHideAddButton { get => (bool)GetValue(AutoHideAddButtonProperty);
            set => SetValue(AutoHideAddButtonProperty, value);
        }


        public bool IsAddButtonVisible { get => (bool)GetValue(IsAddButtonVisibleProperty);
            set => SetValue(IsAddButtonVisibleProperty, value);
        }

        /// <summary>
        /// A style is only added when ItemView has no GroupStyle yet, so styles already on the
        /// ItemView are kept. Because this runs on both ItemView and GroupStyle changes, either
        /// property may be set first. Once a style has been added, a later GroupStyle change does
        /// not replace it, since the count is no longer zero.
        /// </summary>
        private void SetGroupStyleToItemView()
        {
            if (ItemView != null && ItemView.GroupStyle.Count == 0 && GroupStyle != null)
            {
                ItemView.GroupStyle.Add(GroupStyle);
            }
        }

        public GroupStyle GroupStyle { get => (GroupStyle)GetValue(GroupStyleProperty);
            set => SetValue(GroupStyleProperty, value);
        }

        private static void GroupStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((IndexedList)d).OnGroupStyleChanged((GroupStyle)e.OldValue, (GroupStyle)e.NewValue);
        }

        protected virtual void OnGroupStyleChanged(GroupStyle oldValue, GroupStyle newValue)
        {
            SetGroupStyleToItemView();
        }
    }
}
