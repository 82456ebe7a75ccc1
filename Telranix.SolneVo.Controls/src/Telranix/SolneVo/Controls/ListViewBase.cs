using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
namespace Telranix.SolneVo.Controls;

/// <summary>
/// Represents a control that presents a collection of items
/// with an optional header and footer.
/// </summary>
public partial class ListViewBase : ListBox, ISemanticZoomInformation
{
    /// <summary>
    /// Identifies the SelectionMode dependency property.
    /// </summary>
    public static readonly DependencyProperty SelectionModeProperty =
        DependencyProperty.Register(
            nameof(SelectionMode),
            typeof(ListViewSelectionMode),
            typeof(ListViewBase),
            new PropertyMetadata(ListViewSelectionMode.Single, OnSelectionModeChanged));

    /// <summary>
    /// Selects the specified items.
    /// </summary>
    /// <param name="items">The items to select.</param>
    /// <returns>true if all items were selected; otherwise, false.</returns>
    public bool SelectItems(IEnumerable items)
    {
        return SetSelectedItems(items);
    }

    /// <summary>
    /// Gets or sets a value that specifies whether you can select a single item,
    /// multiple items, or no items in a list.
    /// </summary>
    public ListViewSelectionMode SelectionMode
    {
        get => (ListViewSelectionMode)GetValue(SelectionModeProperty);
        set => SetValue(SelectionModeProperty, value);
    }

    /// <summary>
    /// Invoked when the value of the <see cref="SelectionMode"/> property changes.  Implement
    /// this method to add class handling for this event.
    /// </summary>
    /// <param name="oldValue">The old value of the <see cref="SelectionMode"/> property.</param>
    /// <param name="newValue">The new value of the <see cref="SelectionMode"/> property.</param>
    protected virtual void OnSelectionModeChanged(ListViewSelectionMode oldValue, ListViewSelectionMode newValue)
    {
    }


    /// <summary>
    /// Occurs when the content of an item container changes.
    /// </summary>
    public event TypedEventHandler<object, ContainerContentChangingEventArgs> ContainerContentChanging;


    internal void ForwardContainerContentChanging(SelectorItem item, ContainerContentChangingEventArgs args)
    {
        OnContainerContentChanging(item, args);
    }

    /// <summary>
    /// Called before the <see cref="ContainerContentChanging"/> event occurs.
    /// </summary>
    protected virtual void OnContainerContentChanging(object sender, ContainerContentChangingEventArgs args)
    {
        if (ContainerContentChanging != null)
        {
            // The sender passed on is always this list, never the container that was handed in.
            ContainerContentChanging(this, args);
        }
    }

    #region Item containers

    /// <summary>
    /// Prepares the specified element to display the specified item.
    /// </summary>
    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        base.PrepareContainerForItemOverride(element, item);

        // Only SelectorItem containers get the multi-select subscription and the IsMostSelected
        // binding; other containers are left as base preparation made them.
        if (element is SelectorItem)
        {
            var selectorItem = (SelectorItem)element;
            selectorItem.SubscribeMultiSelectChanged(this);
            // Each container's IsMostSelected is bound to this list's MostSelectedItem, with the
            // container's own item passed as the converter parameter. Every container compares
            // against the one shared value, and the binding is rebuilt each time a container is
            // prepared for a different item.
            selectorItem.SetBinding(SelectorItem.IsMostSelectedProperty, new Binding()
            {
                Path = new PropertyPath("MostSelectedItem"),
                Source = this,
                Converter = new MostSelectedConverter(),
                ConverterParameter = item
            });
        }
    }

    /// <summary>
    /// Undoes the effects of <see cref="PrepareContainerForItemOverride"/> on the specified element.
    /// </summary>
    /// <param name="element">Element used to display the specified item.</param>
    /// <param name="item">Specified item.</param>
    protected override void ClearContainerForItemOverride(DependencyObject element, object item)
    {
        if (element is SelectorItem)
        {
            var selectorItem = (SelectorItem)element;
            // The unsubscribe and the binding clear happen before base clearing, so a recycled
            // container keeps no handler or binding tied to its previous item.
            selectorItem.UnsubscribeMultiSelectChanged(this);
            selectorItem.ClearValue(SelectorItem.IsMostSelectedProperty);
        }
        base.ClearContainerForItemOverride(element, item);
    }

    private object SelectionChange
    {
        get { return _selectionChangeInfo; }
    }

    /// <summary>
    /// Each wrapper looks up a non-public member by name on every call. If the name does not
    /// resolve, GetMethod returns null and Invoke throws a NullReferenceException. Calls that
    /// change the selection are wrapped in Begin and End.
    /// </summary>
    private void Begin()
    {
        SelectionChange.GetType().GetMethod("Begin", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, null);
    }
    private void Unselect(object itemInfo)
    {
        SelectionChange.GetType().GetMethod("Unselect", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, new[] { itemInfo });
    }
    private void Select(object itemInfo, bool assumeInItemsCollection)
    {
        SelectionChange.GetType().GetMethod("Select", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, new[] { itemInfo, assumeInItemsCollection });
    }
    private void SelectJustThisItem(object itemInfo, bool assumeInItemsCollection)
    {
        SelectionChange.GetType().GetMethod("SelectJustThisItem", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, new[] { itemInfo, assumeInItemsCollection });
    }
    private void Validate()
    {
        SelectionChange.GetType().GetMethod("Validate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, null);
    }
    private void Cleanup()
    {
        SelectionChange.GetType().GetMethod("Cleanup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, null);
    }
    private void Cancel()
    {
        SelectionChange.GetType().GetMethod("Cancel", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, null);
    }
    private void CleanupDeferSelection()
    {
        SelectionChange.GetType().GetMethod("CleanupDeferSelection", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, null);
    }
    private void End()
    {
        SelectionChange.GetType().GetMethod("End", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(SelectionChange, null);
    }
    /// <summary>
    /// MostSelectedItem reuses the coercion that Selector applies to its own SelectedItem, so both
    /// properties are coerced by the same rule.
    /// </summary>
    private static object CoerceSelectedItem(DependencyObject d, object value)
    {
        return typeof(Selector).GetMethod("CoerceSelectedItem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new[] { d, value });
    }
    #endregion Item containers

    /// <summary>
    /// Without this key override the control would pick up ListBox's default style instead of the
    /// one keyed on ListViewBase.
    /// </summary>
    static ListViewBase()
    {
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ListViewBase), new FrameworkPropertyMetadata(typeof(ListViewBase)));
    }

    /// <summary>
    /// Initializes a new instance of the ListViewBase class.
    /// </summary>
    public ListViewBase()
    {
        // This replaces the registered default of Single, so new instances start in Extended mode.
        SelectionMode = ListViewSelectionMode.Extended;

        // The Selector internals are resolved once per instance and cached. The SelectionChange
        // object is read a single time, so every later Begin, Select or End call goes to that same
        // object.
        _selectionChangeInfo = typeof(Selector).GetProperty("SelectionChange", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this, null);
        itemInfoFromContainer = typeof(Selector).GetMethod("ItemInfoFromContainer", BindingFlags.NonPublic | BindingFlags.Instance);
        newItemInfo = typeof(Selector).GetMethod("NewItemInfo", BindingFlags.NonPublic | BindingFlags.Instance);

        var valueChangedSource =
            DependencyPropertyDescriptor.FromProperty(Selector.SelectedItemProperty, typeof(ListViewBase));
        // SelectedItem has no overridable change callback here, so a value-changed handler on its
        // descriptor keeps MostSelectedItem in step.
        valueChangedSource.AddValueChanged(this, OnSelectionChanged);
    }

    #region Item containers

    /// <summary>
    /// Determines if the specified item is (or is eligible to be) its own container in the list view.
    /// </summary>
    /// <param name="item">The item to check if it is its own item container.</param>
    /// <returns>
    /// <b>true</b> if the specified item is its own container; otherwise, <b>false</b>.
    /// </returns>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        // An item that is already a SelectorItem is used as its own container; any other item is
        // wrapped in a new SelectorItem.
        return item is SelectorItem;
    }

    /// <summary>
    /// Creates or identifies the element that is used to display a specified item.
    /// </summary>
    /// <returns>
    /// A container object that is used to display the specified item. In the case where no
    /// explicit container is returned, the default container is returned.
    /// </returns>
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new SelectorItem();
    }

    /// <summary>
    /// Occurs when the value of <see cref="MostSelectedItem"/> property changes.
    /// </summary>
    public event RoutedPropertyChangedEventHandler<object> MostSelectedItemChanged;


    /// <summary>
    /// Gets the item that differentiates the container of <see cref="MostSelectedItem"/>
    /// from the collection of <see cref="Selector.SelectedItems"/>.
    /// </summary>
    public object MostSelectedItem
    {
        get => GetValue(MostSelectedItemProperty);
        set => SetValue(MostSelectedItemProperty, value);
    }


    /// <summary>
    /// Raises the <see cref="MostSelectedItemChanged"/> event.
    /// </summary>
    /// <param name="oldValue">The old value of the <see cref="MostSelectedItem"/> property.</param>
    /// <param name="newValue">The new value of the <see cref="MostSelectedItem"/> property.</param>
    protected virtual void OnMostSelectedItemChanged(object oldValue, object newValue)
    {
        //This back/forth is to keep the order in selected items collection.
        if (!_updatingMostSelectedItem)
        {
            _updatingMostSelectedItem = true;

            // A plain click or assignment that promotes an item already in a multi-item selection,
            // other than the current SelectedItem, reorders the selection instead of collapsing
            // it. With Ctrl or Shift held, with one item or fewer selected, or for a value outside
            // the selection, the else branch sets SelectedItem directly.
            if (newValue != null && (Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == ModifierKeys.None &&
                SelectedItems.Count > 1 && SelectedItems.Contains(newValue) && !object.Equals(newValue, SelectedItem))
            {
                // The snapshot must be taken before SelectJustThisItem, which narrows the
                // selection to one item. Re-adding from this copy keeps the other items in their
                // original relative order.
                var tempInfos = SelectedItems.Cast<object>().ToList();

                var promotedItemInfo = NewItemInfo(newValue, null, -1);
                // Example: A, B and C are selected and A is SelectedItem; setting MostSelectedItem
                // to C selects C alone, then A and B are added back in that order, so C becomes
                // primary and A and B stay selected.
                SelectJustThisItem(promotedItemInfo, true);
                Begin();
                CleanupDeferSelection();
                try
                {
                    foreach (var item in tempInfos)
                    {
                        var itemInfo = NewItemInfo(item, null, -1);
                        // The promoted item is skipped so it is not selected a second time.
                        if (!object.Equals(promotedItemInfo, itemInfo))
                        {
                            Select(itemInfo, true);
                        }
                    }
                }
                finally { End(); }
            }
            else
            {
                // In single-selection cases MostSelectedItem and SelectedItem are kept equal.
                SelectedItem = newValue;
            }

            // The flag is cleared only after the selection work is finished, so SelectedItem
            // changes raised during the reordering do not write back into MostSelectedItem.
            _updatingMostSelectedItem = false;
        }

        // Scrolling and the event below run for every change, including ones mirrored from
        // SelectedItem while the flag is set.
        if (IsFocusOnSelectedItem)
        {
            ScrollIntoView(MostSelectedItem);
        }

        if (MostSelectedItemChanged != null)
        {
            MostSelectedItemChanged(this, new RoutedPropertyChangedEventArgs<object>(oldValue, newValue));
        }
    }

    internal void HandleItemDoubleClick(SelectorItem i)
    {
        var item = ItemContainerGenerator.ItemFromContainer(i);

        // if double click callback is set then raise the event
        if (IsItemDoubleClickEnabled)
        {
            // The value returned by OnItemDoubleClick is not used, so Cancel set by a double-click
            // handler has no effect here.
            OnItemDoubleClick(item);
        }
    }
    internal void HandleItemClicked(SelectorItem i, MouseButton button)
    {
        // Right clicks return before any click event or selection handling, so they never change
        // the selection.
        if (button == MouseButton.Right)
        {
            return;
        }

        var item = ItemContainerGenerator.ItemFromContainer(i);

        // A handler that sets Cancel on ItemClick stops the selection handling below for that
        // click.
        if (IsItemClickEnabled && OnItemClick(item))
        {
            return;
        }

        // In None mode clicks can still raise ItemClick, but they never reach selection.
        if (SelectionMode == ListViewSelectionMode.None)
        {
            return;
        }

        // true only when the clicked item is the primary SelectedItem, not merely one of the
        // selected items.
        var itemSelected = object.Equals(item, SelectedItem);

        // A plain click on an item that is selected but is not SelectedItem makes it primary
        // without dropping the rest of the selection. Example: A, B and C are selected with A
        // primary; clicking B lets ListBox's click handling run, then A and C are selected again
        // in snapshot order.
        if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) == ModifierKeys.None && i.IsSelected && !itemSelected)
        {
            var tempInfos = SelectedItems.Cast<object>().ToList();

            var clickedItemInfo = ItemInfoFromContainer(i);
            // The click handler is found by name on the runtime type and invoked only when
            // present; if the lookup finds nothing, the click changes no selection.
            GetType().GetMethod("NotifyListItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(this, new object[] { i, button });
            Begin();
            CleanupDeferSelection();
            try
            {
                foreach (var info in tempInfos)
                {
                    var itemInfo = NewItemInfo(info, null, -1);
                    if (!object.Equals(clickedItemInfo, itemInfo))
                    {
                        Select(itemInfo, true);
                    }
                }
            }
            finally { End(); }
        }
        else
        {
            GetType().GetMethod("NotifyListItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(this, new object[] { i, button });
        }
    }
    private object ItemInfoFromContainer(SelectorItem item)
    {
        return this.itemInfoFromContainer.Invoke(this, new[] { item });
    }
    private object NewItemInfo(object item, DependencyObject container = null, int index = -1)
    {
        return this.newItemInfo.Invoke(this, new[] { item, container, index });
    }

    #endregion Item containers

    #region MostSelectedItem property implementation

    /// <summary>
    /// Identifies the MostSelectedItem dependency property.
    /// </summary>
    public static readonly DependencyProperty MostSelectedItemProperty =
        DependencyProperty.Register(
            nameof(MostSelectedItem),
            typeof(object),
            typeof(ListViewBase),
            new FrameworkPropertyMetadata(default(object), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnMostSelectedItemChanged, CoerceSelectedItem));

    private static void OnMostSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var owner = (ListViewBase)d;
        // Routes the static callback to the instance so derived classes can override the virtual
        // method.
        owner.OnMostSelectedItemChanged(e.OldValue, e.NewValue);
    }

    #endregion MostSelectedItem property implementation

    private bool _updatingMostSelectedItem;

    private object _selectionChangeInfo;
    private MethodInfo itemInfoFromContainer, newItemInfo;

    /// <summary>
    /// Mirrors SelectedItem into MostSelectedItem. The guard stops OnMostSelectedItemChanged from
    /// rewriting a selection that is already being changed.
    /// </summary>
    private void OnSelectionChanged(object s, EventArgs a)
    {
        if (!_updatingMostSelectedItem)
        {
            _updatingMostSelectedItem = true;
            MostSelectedItem = SelectedItem;
            _updatingMostSelectedItem = false;
        }
    }

    /// <summary>
    /// Prevents all selection of items when the SelectionMode is set to None.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnSelectionChanged(SelectionChangedEventArgs e)
    {
        // In None mode the SelectionChanged event is not raised and any selection is cleared at
        // once.
        if (SelectionMode != ListViewSelectionMode.None)
        {
            base.OnSelectionChanged(e);
        }
        else
        {
            // The count check keeps this from looping: UnselectAll raises SelectionChanged again,
            // and by then the count is 0.
            if (SelectedItems.Count > 0)
            {
                UnselectAll();
            }
        }
    }

    private bool multiselectEnabled;
    private void CheckMultiSelect()
    {
        // Multi-select is on only when the mode is Multiple and the check boxes are enabled;
        // either one alone keeps it off.
        MultiSelectEnabled = SelectionMode == ListViewSelectionMode.Multiple && IsMultiSelectCheckBoxEnabled;
    }

    internal bool MultiSelectEnabled
    {
        get { return multiselectEnabled; }
        set
        {
            // Subscribers are notified only when the computed value actually changes, so repeated
            // CheckMultiSelect calls with the same inputs raise nothing.
            if (multiselectEnabled != value)
            {
                multiselectEnabled = value;
                MultiSelectEnabledChanged?.Invoke(this, EventArgs.Empty);
            }

        }
    }
    internal event EventHandler MultiSelectEnabledChanged;

    internal void AddMultiSelectEnabledChangedHandler(EventHandler value)
    {
        MultiSelectEnabledChanged += value;
    }

    internal void RemoveMultiSelectEnabledChangedHandler(EventHandler value)
    {
        MultiSelectEnabledChanged -= value;
    }

    #region IsPrimarySelectionEnabled dependency property

    /// <summary>
    /// Identifies the IsPrimarySelectionEnabled dependency property.
    /// </summary>
    public static readonly DependencyProperty IsPrimarySelectionEnabledProperty =
        DependencyProperty.Register(
            nameof(IsPrimarySelectionEnabled),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false));

    #endregion IsPrimarySelectionEnabled dependency property

    /// <summary>
    /// Gets or sets whether an item in the UI can be 'Selected'. 
    /// </summary>
    public bool IsPrimarySelectionEnabled
    {
        get => (bool)GetValue(IsPrimarySelectionEnabledProperty);
        set => SetValue(IsPrimarySelectionEnabledProperty, value);
    }

    #region HeaderTransitions dependency property

    /// <summary>
    /// Identifies the <see cref="HeaderTransitions"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderTransitionsProperty =
        DependencyProperty.Register(
            nameof(HeaderTransitions),
            typeof(TransitionCollection),
            typeof(ListViewBase),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the collection of transitions that apply to the header.
    /// </summary>
    public TransitionCollection HeaderTransitions
    {
        get => (TransitionCollection)GetValue(HeaderTransitionsProperty);
        set => SetValue(HeaderTransitionsProperty, value);
    }

    #endregion HeaderTransitions dependency property

    #region HeaderTemplate dependency property

    /// <summary>
    /// Identifies the <see cref="HeaderTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderTemplateProperty =
        DependencyProperty.Register(
            nameof(HeaderTemplate),
            typeof(DataTemplate),
            typeof(ListViewBase),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the template used to display the header.
    /// </summary>
    public DataTemplate HeaderTemplate
    {
        get => (DataTemplate)GetValue(HeaderTemplateProperty);
        set => SetValue(HeaderTemplateProperty, value);
    }

    #endregion HeaderTemplate dependency property

    #region Header dependency property

    /// <summary>
    /// Identifies the <see cref="Header"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty =
        DependencyProperty.Register(
            nameof(Header),
            typeof(object),
            typeof(ListViewBase),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the content of the header.
    /// </summary>
    public object Header
    {
        get => GetValue(HeaderProperty);
        set => SetValue(HeaderProperty, value);
    }

    #endregion Header dependency property

    #region FooterTransitions dependency property

    /// <summary>
    /// Identifies the <see cref="FooterTransitions"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterTransitionsProperty =
        DependencyProperty.Register(
            nameof(FooterTransitions),
            typeof(TransitionCollection),
            typeof(ListViewBase),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the collection of transitions that apply to the footer.
    /// </summary>
    public TransitionCollection FooterTransitions
    {
        get => (TransitionCollection)GetValue(FooterTransitionsProperty);
        set => SetValue(FooterTransitionsProperty, value);
    }

    #endregion FooterTransitions dependency property

    #region FooterTemplate dependency property

    /// <summary>
    /// Identifies the <see cref="FooterTemplate"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterTemplateProperty =
        DependencyProperty.Register(
            nameof(FooterTemplate),
            typeof(DataTemplate),
            typeof(ListViewBase),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the template used to display the footer.
    /// </summary>
    public DataTemplate FooterTemplate
    {
        get => (DataTemplate)GetValue(FooterTemplateProperty);
        set => SetValue(FooterTemplateProperty, value);
    }

    #endregion FooterTemplate dependency property

    #region Footer dependency property

    /// <summary>
    /// Identifies the <see cref="Footer"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty FooterProperty =
        DependencyProperty.Register(
            nameof(Footer),
            typeof(object),
            typeof(ListViewBase),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets or sets the content of the footer.
    /// </summary>
    public object Footer
    {
        get => GetValue(FooterProperty);
        set => SetValue(FooterProperty, value);
    }

    #endregion Footer dependency property

    #region CornerRadius dependency property

    /// <summary>
    /// Identifies the <see cref="CornerRadius"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty =
        DependencyProperty.Register(
            nameof(CornerRadius),
            typeof(CornerRadius),
            typeof(ListViewBase),
            new PropertyMetadata(default(CornerRadius)));

    /// <summary>
    /// Gets or sets the radius of the control's corners.
    /// </summary>
    public CornerRadius CornerRadius
    {
        get => (CornerRadius)GetValue(CornerRadiusProperty);
        set => SetValue(CornerRadiusProperty, value);
    }

    #endregion CornerRadius dependency property

    #region MultiSelectCheckBoxEnabled dependency property

    /// <summary>
    /// Identifies the <see cref="IsMultiSelectCheckBoxEnabled"/> dependency property.
    /// </summary>
    public static readonly DependencyProperty IsMultiSelectCheckBoxEnabledProperty =
        DependencyProperty.Register(
            nameof(IsMultiSelectCheckBoxEnabled),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false, OnIsMultiSelectCheckBoxEnabledChanged));

    /// <summary>
    /// Gets or sets whether check boxes are shown for selection in multiple selection mode.
    /// </summary>
    public bool IsMultiSelectCheckBoxEnabled
    {
        get => (bool)GetValue(IsMultiSelectCheckBoxEnabledProperty);
        set => SetValue(IsMultiSelectCheckBoxEnabledProperty, value);
    }

    /// <summary>
    /// Changing the check-box flag re-evaluates MultiSelectEnabled straight away.
    /// </summary>
    private static void OnIsMultiSelectCheckBoxEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ListViewBase)d).CheckMultiSelect();
    }

    #endregion MultiSelectCheckBoxEnabled dependency property

    #region IsItemClickEnabled dependency property

    /// <summary>
    /// Identifies the IsItemClickEnabled dependency property.
    /// </summary>
    public static readonly DependencyProperty IsItemClickEnabledProperty =
        DependencyProperty.Register(
            nameof(IsItemClickEnabled),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets whether items in the view raise the <see cref="ItemClick"/> event.
    /// </summary>
    public bool IsItemClickEnabled
    {
        get => (bool)GetValue(IsItemClickEnabledProperty);
        set => SetValue(IsItemClickEnabledProperty, value);
    }

    #endregion IsItemClickEnabled dependency property

    #region Item Clicked event handler

    /// <summary>
    /// Identifies the <see cref="ItemClick" /> routed event.
    /// </summary>
    public static readonly RoutedEvent ItemClickEvent =
        EventManager.RegisterRoutedEvent(
            "ItemClick",
            RoutingStrategy.Bubble,
            typeof(ItemClickEventHandler),
            typeof(ListViewBase));
    /// <summary>
    /// Occurs when an item in the control is clicked by the user
    /// </summary>
    public event ItemClickEventHandler ItemClick
    {
        add { AddHandler(ItemClickEvent, value); }
        remove { RemoveHandler(ItemClickEvent, value); }
    }
    /// <summary>
    /// Called when an item in the control is clicked by the user.
    /// </summary>
    /// <param name="clickedItem">
    /// The item that was clicked.
    /// </param>
    /// <returns>
    /// True if the Item clicked event has been handled, false otherwise.
    /// </returns>
    protected virtual bool OnItemClick(object clickedItem)
    {
        var info = new ItemClickEventArgs(clickedItem, ItemClickEvent, this);
        RaiseEvent(info);
        // Cancel is returned so the caller can skip its default selection handling.
        return info.Cancel;
    }

    #endregion Item Clicked event handler

    #region IsItemDoubleClickEnabled dependency property

    /// <summary>
    /// Identifies the IsItemDoubleClickEnabled dependency property.
    /// </summary>
    public static readonly DependencyProperty IsItemDoubleClickEnabledProperty =
        DependencyProperty.Register(
            nameof(IsItemDoubleClickEnabled),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets whether items in the view raise the <see cref="ItemDoubleClick"/> event.
    /// </summary>
    public bool IsItemDoubleClickEnabled
    {
        get => (bool)GetValue(IsItemDoubleClickEnabledProperty);
        set => SetValue(IsItemDoubleClickEnabledProperty, value);
    }

    #endregion IsItemDoubleClickEnabled dependency property

    #region Item Double Clicked event handler

    /// <summary>
    /// Identifies the <see cref="ItemDoubleClick" /> routed event.
    /// </summary>
    public static readonly RoutedEvent ItemDoubleClickEvent =
        EventManager.RegisterRoutedEvent(
            "ItemDoubleClick",
            RoutingStrategy.Bubble,
            typeof(ItemClickEventHandler),
            typeof(ListViewBase));
    /// <summary>
    /// Occurs when an item in the control is double clicked by the user
    /// </summary>
    public event ItemClickEventHandler ItemDoubleClick
    {
        add { AddHandler(ItemDoubleClickEvent, value); }
        remove { RemoveHandler(ItemDoubleClickEvent, value); }
    }
    /// <summary>
    /// Called when an item in the control is double clicked by the user.
    /// </summary>
    /// <param name="DoubleClickedItem">
    /// The item that was Doubleclicked.
    /// </param>
    /// <returns>
    /// True if the ItemDouble clicked event has been handled, false otherwise.
    /// </returns>
    protected virtual bool OnItemDoubleClick(object DoubleClickedItem)
    {
        var info = new ItemClickEventArgs(DoubleClickedItem, ItemDoubleClickEvent, this);
        RaiseEvent(info);
        return info.Cancel;
    }

    #endregion Item Double Clicked event handler

    #region IsFocusOnSelectedItem dependency property

    /// <summary>
    /// This property is used to indicate when list item gets selected if we need to Scroll to that particular list item.
    /// </summary>
    public static readonly DependencyProperty IsFocusOnSelectedItemProperty =
        DependencyProperty.Register(
            nameof(IsFocusOnSelectedItem),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false, OnIsFocusOnSelectedItemChanged));

    /// <summary>
    /// Gets or sets a value that indicates when list item is selected whether the item should focus or not.
    /// </summary>
    public bool IsFocusOnSelectedItem
    {
        get => (bool)GetValue(IsFocusOnSelectedItemProperty);
        set => SetValue(IsFocusOnSelectedItemProperty, value);
    }

    private static void OnIsFocusOnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((ListViewBase)d).OnIsFocusOnSelectedItemChanged((bool)e.OldValue, (bool)e.NewValue);
    }

    /// <summary>
    /// Raised when the IsFocusOnSelectedItem property value has changed.
    /// </summary>
    /// <param name="oldValue">Old value.</param>
    /// <param name="newValue">New value.</param>
    protected virtual void OnIsFocusOnSelectedItemChanged(bool oldValue, bool newValue)
    {
        // Scrolling happens only when the property turns on; turning it off leaves the scroll
        // position as it is.
        if (IsFocusOnSelectedItem)
        {
            ScrollIntoView(SelectedItem);
        }
    }

    #endregion IsFocusOnSelectedItem dependency property

    #region CanReorderItems dependency property

    /// <summary>
    /// Identifies the CanReorderItems dependency property.
    /// </summary>
    public static readonly DependencyProperty CanReorderItemsProperty =
        DependencyProperty.Register(
            nameof(CanReorderItems),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets whether items in the view can be reordered by the user.
    /// </summary>
    public bool CanReorderItems
    {
        get => (bool)GetValue(CanReorderItemsProperty);
        set => SetValue(CanReorderItemsProperty, value);
    }

    #endregion CanReorderItems dependency property

    #region CanDragItems dependency property

    /// <summary>
    /// Identifies the CanDragItems dependency property.
    /// </summary>
    public static readonly DependencyProperty CanDragItemsProperty =
        DependencyProperty.Register(
            nameof(CanDragItems),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets whether items in a ListViewBase can be dragged by the user
    /// </summary>
    public bool CanDragItems
    {
        get => (bool)GetValue(CanDragItemsProperty);
        set => SetValue(CanDragItemsProperty, value);
    }

    #endregion CanDragItems dependency property

    #region ShowsScrollingPlaceholders dependency property

    /// <summary>
    /// Identifies the ShowsScrollingPlaceholders dependency property.
    /// </summary>
    public static readonly DependencyProperty ShowsScrollingPlaceholdersProperty =
        DependencyProperty.Register(
            nameof(ShowsScrollingPlaceholders),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(true));

    /// <summary>
    /// Gets or sets a value that indicates whether ghosted placeholders are displayed 
    /// when placeholders are scrolled into view.
    /// </summary>
    public bool ShowsScrollingPlaceholders
    {
        get => (bool)GetValue(ShowsScrollingPlaceholdersProperty);
        set => SetValue(ShowsScrollingPlaceholdersProperty, value);
    }

    #endregion ShowsScrollingPlaceholders dependency property

    #region SemanticZoomOwner property

    /// <summary>
    /// Identifies the SemanticZoomOwner dependency property.
    /// </summary>
    public static readonly DependencyProperty SemanticZoomOwnerProperty =
        DependencyProperty.Register(
            nameof(SemanticZoomOwner),
            typeof(SemanticZoom),
            typeof(ListViewBase),
            new PropertyMetadata(null));

    /// <summary>
    /// Gets the SemanticZoom instance that owns this ListViewBase.
    /// </summary>
    public SemanticZoom SemanticZoomOwner
    {
        get => (SemanticZoom)GetValue(SemanticZoomOwnerProperty);
        set => SetValue(SemanticZoomOwnerProperty, value);
    }

    #endregion SemanticZoomOwner property

    #region IsZoomedInView dependency property

    /// <summary>
    /// Identifies the IsZoomedInView dependency property.
    /// </summary>
    public static readonly DependencyProperty IsZoomedInViewProperty =
        DependencyProperty.Register(
            nameof(IsZoomedInView),
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false));

    /// <summary>
    /// Gets or sets whether the owner of this ListViewBase is zoomed in.
    /// </summary>
    public bool IsZoomedInView
    {
        get => (bool)GetValue(IsZoomedInViewProperty);
        set => SetValue(IsZoomedInViewProperty, value);
    }

    #endregion IsZoomedInView dependency property

    #region ISemanticZoomInformation dependency
    /// <summary>
    /// Identifies the IsActiveView dependency property.
    /// </summary>
    public static readonly DependencyProperty IsActiveViewProperty =
        DependencyProperty.Register(
            "IsActiveView",
            typeof(bool),
            typeof(ListViewBase),
            new PropertyMetadata(false));

    /// <summary>
    /// Gets a value that indicates whether the current semantic zoom view is active.
    /// </summary>
    public bool IsActiveView
    {
        get => (bool)GetValue(IsActiveViewProperty);
        set => SetValue(IsActiveViewProperty, value);
    }

    /// <summary>
    /// Not supported by this control.
    /// </summary>
    public void InitializeViewChange()
    {
    }

    /// <summary>
    /// Not supported by this control.
    /// </summary>
    public void CompleteViewChange()
    {
    }

    /// <summary>
    /// Not supported by this control.
    /// </summary>
    /// <param name="item">An object that identifies the item to be brought into view.</param>
    public void MakeVisible(SemanticZoomLocation item)
    {
    }

    /// <summary>
    /// Not supported by this control.
    /// </summary>
    /// <param name="source">The source item of the view change.</param>
    /// <param name="destination">The destination item of the view change.</param>
    public void StartViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination)
    {
    }

    /// <summary>
    /// Not supported by this control.
    /// </summary>
    /// <param name="source">The source item of the view change.</param>
    /// <param name="destination">The destination item of the view change.</param>
    public void StartViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination)
    {
    }

    /// <summary>
    /// Not supported by this control.
    /// </summary>
    /// <param name="source">The source item of the view change.</param>
    /// <param name="destination">The destination item of the view change.</param>
    public void CompleteViewChangeFrom(SemanticZoomLocation source, SemanticZoomLocation destination)
    {
    }

    /// <summary>
    /// Not supported by this control.
    /// </summary>
    /// <param name="source">The source item of the view change.</param>
    /// <param name="destination">The destination item of the view change.</param>
    public void CompleteViewChangeTo(SemanticZoomLocation source, SemanticZoomLocation destination)
    {
    }
    #endregion ISemanticZoomInformation dependency
}
