/*
 * Implements a combo box whose drop-down template may hold a grid view, a grouped list view and an
 * add button. OnApplyTemplate finds these parts. It gives the grid view a wrap-grid panel bound to
 * Columns, ColumnSpacing and RowSpacing, and binds the grid's items and selection back to this
 * control, so both share one selection. Clicks on item containers go to NotifyComboBoxItemMouseUp.
 * When StaysOpen is true, it selects the item through ComboBox's non-public selection members via
 * reflection; otherwise it forwards to ComboBox's own non-public handler. The add button's click
 * is re-raised as AddButtonClick.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Telranix.SolneVo.Controls
{
  public class AssetComboBox : ComboBox
  {
    /// <summary>
    /// StaysOpen defaults to true, so item clicks take the reflection path in
    /// NotifyComboBoxItemMouseUp unless it is turned off.
    /// </summary>
    public static readonly DependencyProperty StaysOpenProperty = DependencyProperty.Register("StaysOpen", typeof (bool), typeof (AssetComboBox), new PropertyMetadata(true));
    public static readonly DependencyProperty DropDownWidthProperty = DependencyProperty.Register("DropDownWidth", typeof (double), typeof (AssetComboBox), new PropertyMetadata(260.0));
    public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns", typeof (int), typeof (AssetComboBox), new PropertyMetadata(2));
    public static readonly DependencyProperty ColumnSpacingProperty = DependencyProperty.Register("ColumnSpacing", typeof (double), typeof (AssetComboBox), new PropertyMetadata(0.0));
    public static readonly DependencyProperty RowSpacingProperty = DependencyProperty.Register("RowSpacing", typeof (double), typeof (AssetComboBox), new PropertyMetadata(0.0));
    public static readonly DependencyProperty CanChangeViewsProperty = DependencyProperty.Register("CanChangeViews", typeof (bool), typeof (AssetComboBox), new PropertyMetadata(true));
    public static readonly DependencyProperty IsZoomedInProperty = DependencyProperty.Register("IsZoomedIn", typeof (bool), typeof (AssetComboBox), new PropertyMetadata(true));
    public static readonly DependencyProperty FooterProperty = DependencyProperty.Register("Footer", typeof (object), typeof (AssetComboBox), new PropertyMetadata((object) null));
    public static readonly DependencyProperty IsAddButtonVisibleProperty = DependencyProperty.Register("IsAddButtonVisible", typeof (bool), typeof (AssetComboBox), new PropertyMetadata(false));
    public static readonly DependencyProperty AddButtonIconProperty = DependencyProperty.Register("AddButtonIcon", typeof (IconElement), typeof (AssetComboBox), new PropertyMetadata((object) null));
    public static readonly DependencyProperty AddButtonTextProperty = DependencyProperty.Register("AddButtonText", typeof (string), typeof (AssetComboBox), new PropertyMetadata((object) null));
    /// <summary>
    /// Template parts stay null until OnApplyTemplate runs, or if the template lacks a part, and
    /// each use checks for null first.
    /// </summary>
    private GridView gridView;
    private ListView listView;
    private ButtonBase addButton;

    /// <summary>
    /// Receives the container that was clicked. The reflection lookups resolve non-public ComboBox
    /// and Selector members by name; if a lookup finds nothing, GetProperty or GetMethod returns
    /// null and the following call throws.
    /// </summary>
    internal void NotifyComboBoxItemMouseUp(AssetComboBoxItem comboBoxItem)
    {
      if (this.StaysOpen)
      {
        object item = this.ItemContainerGenerator.ItemFromContainer(comboBoxItem);
        // A container that maps to a null item leaves the selection unchanged.
        if (item == null)
          return;
        // The selection helper is used to replace the current selection with just the clicked
        // item, wrapped in an item info built by NewItemInfo.
        object selectionChange = typeof (ComboBox).GetProperty("SelectionChange", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this);
        MethodInfo newItemInfoMethod = typeof (ComboBox).GetMethod("NewItemInfo", BindingFlags.Instance | BindingFlags.NonPublic);
        int index = -1;
        object itemInfo = newItemInfoMethod.Invoke(this, new object[3]
        {
          item,
          comboBoxItem,
          index
        });
        MethodInfo selectJustThisItemMethod = selectionChange.GetType().GetMethod("SelectJustThisItem", BindingFlags.Instance | BindingFlags.NonPublic);
        bool assumeInItemsCollection = true;
        selectJustThisItemMethod.Invoke(selectionChange, new object[2]
        {
          itemInfo,
          assumeInItemsCollection
        });
      }
      else
        typeof (ComboBox).GetMethod("NotifyComboBoxItemMouseUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, new object[1]
        {
          comboBoxItem
        });
    }

    public bool StaysOpen
    {
      get
      {
        return (bool) this.GetValue(AssetComboBox.StaysOpenProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.StaysOpenProperty, value);
      }
    }

    /// <summary>
    /// Points the default style key at this type, so the theme style for AssetComboBox applies
    /// instead of the plain ComboBox style.
    /// </summary>
    static AssetComboBox()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof (AssetComboBox), new FrameworkPropertyMetadata(typeof (AssetComboBox)));
    }

    /// <summary>
    /// Items that are already AssetComboBoxItem are used as their own containers; any other item is
    /// wrapped by GetContainerForItemOverride.
    /// </summary>
    protected override bool IsItemItsOwnContainerOverride(object item)
    {
      return item is AssetComboBoxItem;
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
      return new AssetComboBoxItem();
    }

    /// <summary>
    /// The old add button is unhooked and the old grid's bindings are cleared before the new parts
    /// are fetched. Without this, a replaced template's parts would keep raising clicks and sharing
    /// selection with this control.
    /// </summary>
    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      if (this.addButton != null)
        this.addButton.Click -= new RoutedEventHandler(this.OnAddButtonClick);
      if (this.gridView != null)
        BindingOperations.ClearAllBindings(this.gridView);
      this.gridView = this.GetTemplateChild("PART_GridView") as GridView;
      this.listView = this.GetTemplateChild("PART_ListView") as ListView;
      this.addButton = this.GetTemplateChild("PART_AddBtn") as ButtonBase;
      if (this.gridView != null)
      {
        // The panel is vertical with square items, and its maximum rows or columns follows
        // Columns, which defaults to 2.
        FrameworkElementFactory panelFactory = new FrameworkElementFactory(typeof (ItemsWrapGrid));
        panelFactory.SetValue(ItemsWrapGrid.AreItemsSquareProperty, true);
        panelFactory.SetValue(ItemsWrapGrid.OrientationProperty, Orientation.Vertical);
        panelFactory.SetBinding(ItemsWrapGrid.MaximumRowsOrColumnsProperty, (BindingBase) new Binding("Columns")
        {
          Source = this
        });
        panelFactory.SetBinding(ItemsWrapGrid.ColumnSpacingProperty, (BindingBase) new Binding("ColumnSpacing")
        {
          Source = this
        });
        panelFactory.SetBinding(ItemsWrapGrid.RowSpacingProperty, (BindingBase) new Binding("RowSpacing")
        {
          Source = this
        });
        this.gridView.ItemsPanel = new ItemsPanelTemplate(panelFactory);
        // Selector's SelectedIndex and SelectedItem bind two-way by default, so a pick in the grid
        // view flows back into this combo box.
        this.gridView.SetBinding(ItemsControl.ItemsSourceProperty, (BindingBase) new Binding("ItemsSource")
        {
          Source = this
        });
        this.gridView.SetBinding(Selector.SelectedIndexProperty, (BindingBase) new Binding("SelectedIndex")
        {
          Source = this
        });
        this.gridView.SetBinding(Selector.SelectedItemProperty, (BindingBase) new Binding("SelectedItem")
        {
          Source = this
        });
      }
      if (this.addButton != null)
        this.addButton.Click += new RoutedEventHandler(this.OnAddButtonClick);
      // Group state is worked out when the template is applied.
      this.UpdateGroupView();
    }

    /// <summary>
    /// With no list view part nothing changes. If ItemsSource is an ICollectionView that can group,
    /// the list view shows its Groups and CanChangeViews becomes true. Otherwise the list view is
    /// cleared and CanChangeViews becomes false. IsZoomedIn is reset to true in both cases.
    /// </summary>
    private void UpdateGroupView()
    {
      if (this.listView == null)
        return;
      ICollectionView collectionView = this.ItemsSource as ICollectionView;
      if (collectionView != null && collectionView.CanGroup)
      {
        this.listView.ItemsSource = (IEnumerable) collectionView.Groups;
        this.IsZoomedIn = true;
        this.CanChangeViews = true;
      }
      else
      {
        this.IsZoomedIn = true;
        this.CanChangeViews = false;
        this.listView.ItemsSource = null;
      }
    }

    /// <summary>
    /// The base handler is not called. The only effect is to mark the event handled, and only when
    /// the pointer had entered the items host, is now outside it, and the drop-down is open.
    /// </summary>
    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      Type comboBoxType = typeof (ComboBox);
      BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;
      bool hasMouseEnteredItemsHost = (bool) comboBoxType.GetProperty("HasMouseEnteredItemsHost", bindingFlags).GetValue(this);
      bool isMouseOverItemsHost = (bool) comboBoxType.GetProperty("IsMouseOverItemsHost", bindingFlags).GetValue(this);
      if (!hasMouseEnteredItemsHost || isMouseOverItemsHost || !this.IsDropDownOpen)
        return;
      e.Handled = true;
    }

    /// <summary>
    /// The override is left empty, so ComboBox's own reaction to keyboard focus moving in or out of
    /// the control does not run.
    /// </summary>
    protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
    {
    }

    /// <summary>
    /// Defaults to 260.
    /// </summary>
    public double DropDownWidth
    {
      get
      {
        return (double) this.GetValue(AssetComboBox.DropDownWidthProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.DropDownWidthProperty, value);
      }
    }

    public int Columns
    {
      get
      {
        return (int) this.GetValue(AssetComboBox.ColumnsProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.ColumnsProperty, value);
      }
    }

    public double ColumnSpacing
    {
      get
      {
        return (double) this.GetValue(AssetComboBox.ColumnSpacingProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.ColumnSpacingProperty, value);
      }
    }

    public double RowSpacing
    {
      get
      {
        return (double) this.GetValue(AssetComboBox.RowSpacingProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.RowSpacingProperty, value);
      }
    }

    /// <summary>
    /// UpdateGroupView overwrites this value each time the template is applied.
    /// </summary>
    public bool CanChangeViews
    {
      get
      {
        return (bool) this.GetValue(AssetComboBox.CanChangeViewsProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.CanChangeViewsProperty, value);
      }
    }

    /// <summary>
    /// Also written by UpdateGroupView, which always sets it back to true.
    /// </summary>
    public bool IsZoomedIn
    {
      get
      {
        return (bool) this.GetValue(AssetComboBox.IsZoomedInProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.IsZoomedInProperty, value);
      }
    }

    public object Footer
    {
      get
      {
        return this.GetValue(AssetComboBox.FooterProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.FooterProperty, value);
      }
    }

    public bool IsAddButtonVisible
    {
      get
      {
        return (bool) this.GetValue(AssetComboBox.IsAddButtonVisibleProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.IsAddButtonVisibleProperty, value);
      }
    }

    public IconElement AddButtonIcon
    {
      get
      {
        return (IconElement) this.GetValue(AssetComboBox.AddButtonIconProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.AddButtonIconProperty, value);
      }
    }

    public string AddButtonText
    {
      get
      {
        return (string) this.GetValue(AssetComboBox.AddButtonTextProperty);
      }
      set
      {
        this.SetValue(AssetComboBox.AddButtonTextProperty, value);
      }
    }

    /// <summary>
    /// The delegate is copied to a local before the null test, so a handler removed between the
    /// test and the call cannot cause a null invoke. Subclasses can override this to change how the
    /// click is reported.
    /// </summary>
    protected virtual void OnAddButtonClick(object sender, RoutedEventArgs e)
    {
      EventArgs args = new EventArgs();
      TypedEventHandler<AssetComboBox, EventArgs> handler = this.AddButtonClick;
      if (handler == null)
        return;
      handler(this, args);
    }

    /// <summary>
    /// Raised only from clicks on the PART_AddBtn template part, with this control as sender.
    /// </summary>
    public event TypedEventHandler<AssetComboBox, EventArgs> AddButtonClick;
  }
}
