/*
 * Shows a set of data items as an asset grid with a category filter list above it, and drives
 * selection, item commands and a press animation from the XAML template. When the item source is
 * assigned, the items go into a CollectionViewSource sorted by priority, and its view becomes the
 * grid's item list. A change of category refreshes that view through the filter, then puts the
 * previously selected value back by finding its index among the visible items. Mouse handlers on
 * the template elements scale an animation layer up on press and down on release or leave. They
 * also forward the clicked item's data context to the bound commands.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Controls.Icons;
using Grid = System.Windows.Controls.Grid;
using IDataItem = Telranix.SolneVo.Core.DataModel.IDataItem;

namespace Telranix.SolneVo.PhotoStudio.Controls.Grids
{
    public partial class FilterableGrid : Grid
    {
        /// <summary>
        /// Holds the sorted and filtered view of AssetsSource; the same instance is reused every
        /// time the source changes.
        /// </summary>
        private readonly CollectionViewSource _collectionViewSource;

        /// <summary>
        /// Changing the source rebuilds the view, the category list and the grid selection in
        /// OnAssetsSourceChanged.
        /// </summary>
        public static readonly DependencyProperty AssetsSourceProperty = DependencyProperty.Register(nameof(AssetsSource), typeof(IEnumerable<IDataItem>), typeof(FilterableGrid), new PropertyMetadata(OnAssetsSourceChanged));
        public static readonly DependencyProperty AllowDragProperty = DependencyProperty.Register(nameof(AllowDrag), typeof(bool), typeof(FilterableGrid));
        /// <summary>
        /// Defaults to true, which makes the filter reject every item until a category is selected.
        /// </summary>
        public static readonly DependencyProperty HasFilterProperty = DependencyProperty.Register(nameof(HasFilter), typeof(bool), typeof(FilterableGrid), new PropertyMetadata(true));
        public static readonly DependencyProperty HasTransparentBackgroundProperty = DependencyProperty.Register(nameof(HasTransparentBackground), typeof(bool), typeof(FilterableGrid));
        public static readonly DependencyProperty AddNewIconProperty = DependencyProperty.Register(nameof(AddNewIcon), typeof(CommonSvgIconType), typeof(FilterableGrid), new PropertyMetadata(CommonSvgIconType.Plus));
        public static readonly DependencyProperty AssetBackgroundProperty = DependencyProperty.Register(nameof(AssetBackground), typeof(Brush), typeof(FilterableGrid));
        public static readonly DependencyProperty AssetMarginProperty = DependencyProperty.Register(nameof(AssetMargin), typeof(Thickness), typeof(FilterableGrid));
        public static readonly DependencyProperty AssetPaddingProperty = DependencyProperty.Register(nameof(AssetPadding), typeof(Thickness), typeof(FilterableGrid), new PropertyMetadata(new Thickness(0)));
        public static readonly DependencyProperty AssetThumbnailStretchProperty = DependencyProperty.Register(nameof(AssetThumbnailStretch), typeof(Stretch), typeof(FilterableGrid));
        /// <summary>
        /// Only this property has a change callback among the selection properties; SelectedValue
        /// and SelectedCategoryIndex are plain storage.
        /// </summary>
        public static readonly DependencyProperty SelectedCategoryProperty = DependencyProperty.Register(nameof(SelectedCategory), typeof(string), typeof(FilterableGrid), new FrameworkPropertyMetadata(null, OnSelectedCategoryChanged));
        public static readonly DependencyProperty SelectedCategoryIndexProperty = DependencyProperty.Register(nameof(SelectedCategoryIndex), typeof(int), typeof(FilterableGrid));
        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register(nameof(SelectedValue), typeof(string), typeof(FilterableGrid));
        /// <summary>
        /// Defaults to three columns.
        /// </summary>
        public static readonly DependencyProperty AssetColumnsProperty = DependencyProperty.Register(nameof(AssetColumns), typeof(int), typeof(FilterableGrid), new PropertyMetadata(3));
        public static readonly DependencyProperty AssetHeightProperty = DependencyProperty.Register(nameof(AssetHeight), typeof(Nullable<int>), typeof(FilterableGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register(nameof(SelectedValuePath), typeof(string), typeof(FilterableGrid));
        public static readonly DependencyProperty ChildContentProperty = DependencyProperty.Register(nameof(ChildContent), typeof(UIElement), typeof(FilterableGrid), new PropertyMetadata(null));
        public static readonly DependencyProperty AddNewDataTemplateProperty = DependencyProperty.Register(nameof(AddNewDataTemplate), typeof(DataTemplate), typeof(FilterableGrid), new UIPropertyMetadata(null));
        /// <summary>
        /// Set to true only while OnSelectedCategoryChanged refreshes the view and restores the
        /// selection, so bound elements can tell a filter pass from a user change.
        /// </summary>
        public static readonly DependencyProperty IsFilteringProperty = DependencyProperty.Register(nameof(IsFiltering), typeof(bool), typeof(FilterableGrid));
        public static readonly DependencyProperty GroupsPaddingProperty = DependencyProperty.Register(nameof(GroupsPadding), typeof(Thickness), typeof(FilterableGrid));
        public static readonly DependencyProperty DeleteItemCommandProperty = DependencyProperty.Register(nameof(DeleteItemCommand), typeof(ICommand), typeof(FilterableGrid), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ShowInFolderCommandProperty = DependencyProperty.Register(nameof(ShowInFolderCommand), typeof(ICommand), typeof(FilterableGrid), new UIPropertyMetadata(null));
        public static readonly DependencyProperty SelectItemCommandProperty = DependencyProperty.Register(nameof(SelectItemCommand), typeof(ICommand), typeof(FilterableGrid), new UIPropertyMetadata(null));
        public static readonly DependencyProperty AddNewItemCommandProperty = DependencyProperty.Register(nameof(AddNewItemCommand), typeof(ICommand), typeof(FilterableGrid), new UIPropertyMetadata(null));


        public FilterableGrid()
        {
            // These are created before InitializeComponent so that any property callback raised
            // while the XAML loads finds them already set.
            _collectionViewSource = new CollectionViewSource();
            _pressScaleAnimation = new DoubleAnimation { Duration = TimeSpan.FromMilliseconds(100) };

            InitializeComponent();
        }


        /// <summary>
        /// Occurs when the value of the <see cref="AssetsSource"/> property has changed.
        /// </summary>
        /// <param name="d">The dependency object that owns the property.</param>
        /// <param name="e">The event arguments of the property changed event.</param>
        private static void OnAssetsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null source or one of another type becomes an empty array, so the category
            // collection always gets a sequence to read.
            IEnumerable<IDataItem> sourceValue = e.NewValue as IEnumerable<IDataItem> ?? Array.Empty<IDataItem>();
            FilterableGrid filterBindingControl = (FilterableGrid)d;
            CollectionViewSource collectionViewSource = filterBindingControl._collectionViewSource;
            // The view is handed the raw new value, not the substituted empty array.
            collectionViewSource.Source = e.NewValue;
            // Items are ordered by ascending Priority, so a priority 1 item shows before a
            // priority 5 item.
            collectionViewSource.SortDescriptions.Add(new SortDescription(nameof(IDataItem.Priority), ListSortDirection.Ascending));

            // The selection is read before the list gets its new items, because replacing
            // ItemsSource can reset the grid's selection.
            string? selectedValue = filterBindingControl.SelectedValue;

            filterBindingControl.AssetsList.ItemsSource = collectionViewSource.View;
            // The filter list is built from every item in the source, not only those the current
            // category lets through.
            filterBindingControl.FiltersList.ItemsSource = new DataItemCategoryCollection(sourceValue);
            // Reselects the saved value among the new items, or clears the grid selection when it
            // is not found.
            OnSelectedValueChanged(filterBindingControl, selectedValue);
            // Adding the filter handler makes the view apply OnCollectionViewSourceFilter from now
            // on and on each later Refresh.
            collectionViewSource.Filter += filterBindingControl.OnCollectionViewSourceFilter;
        }

        /// <summary>
        /// Gets or sets the source of all the assets.
        /// </summary>
        public IEnumerable<IDataItem> AssetsSource
        {
            get => (IEnumerable<IDataItem>)GetValue(AssetsSourceProperty);
            set => SetValue(AssetsSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether drag and drop is allowed.
        /// </summary>
        public bool AllowDrag
        {
            get => (bool)GetValue(AllowDragProperty);
            set => SetValue(AllowDragProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the filter is visible.
        /// </summary>
        public bool HasFilter
        {
            get => (bool)GetValue(HasFilterProperty);
            set => SetValue(HasFilterProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the background is transparent.
        /// </summary>
        public bool HasTransparentBackground
        {
            get => (bool)GetValue(HasTransparentBackgroundProperty);
            set => SetValue(HasTransparentBackgroundProperty, value);
        }

        public CommonSvgIconType AddNewIcon
        {
            get => (CommonSvgIconType)GetValue(AddNewIconProperty);
            set => SetValue(AddNewIconProperty, value);
        }

        public Brush AssetBackground
        {
            get => (Brush)GetValue(AssetBackgroundProperty);
            set => SetValue(AssetBackgroundProperty, value);
        }

        public Thickness AssetMargin
        {
            get => (Thickness)GetValue(AssetMarginProperty);
            set => SetValue(AssetMarginProperty, value);
        }

        public Thickness AssetPadding
        {
            get => (Thickness)GetValue(AssetPaddingProperty);
            set => SetValue(AssetPaddingProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating the way the thumbnail will be stretched.
        /// </summary>
        public Stretch AssetThumbnailStretch
        {
            get => (Stretch)GetValue(AssetThumbnailStretchProperty);
            set => SetValue(AssetThumbnailStretchProperty, value);
        }


        /// <summary>
        /// Occurs when the value of the <see cref="SelectedCategory"/> property has changed.
        /// </summary>
        /// <param name="d">The dependency object that owns the property.</param>
        /// <param name="e">The event arguments of the property changed event.</param>
        private static void OnSelectedCategoryChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FilterableGrid filterableGrid = (FilterableGrid)d;
            string? selectedValue = filterableGrid.SelectedValue;

            // IsFiltering stays true across the refresh and the reselection, and goes back to
            // false only after both are done.
            filterableGrid.IsFiltering = true;
            filterableGrid.SelectedCategory = (string?)e.NewValue;
            // Refresh reruns OnCollectionViewSourceFilter, which reads the SelectedCategory value
            // just set; the view can be null before any source is assigned.
            filterableGrid._collectionViewSource.View?.Refresh();
            // Refresh can change the selection, keep the previous one.
            filterableGrid.SelectedValue = selectedValue;
            // When nothing was selected, the grid keeps whatever selection the refresh left.
            if (selectedValue != null)
            {
                OnSelectedValueChanged(filterableGrid, selectedValue);
            }

            filterableGrid.IsFiltering = false;
        }

        /// <summary>
        /// Syncs the grid's SelectedIndex with a value by comparing it to each visible item's
        /// UniqueId.
        /// </summary>
        private static void OnSelectedValueChanged(FilterableGrid d, string selectedValue)
        {
            d.SelectedValue = selectedValue;
            // Items holds the sorted, filtered view, so the index found below is a position among
            // the visible items, not in AssetsSource.
            List<string> items = d.AssetsList.Items.Cast<IDataItem>().Select(x => x.UniqueId).ToList();
            // Finds the first exact, case-sensitive match; with ids ["a", "b", "c"] and value "b",
            // the match is "b".
            string? firstItem = items.FirstOrDefault(x => x == selectedValue);
            if (firstItem != null)
            {
                // Continuing the example, "b" sits at index 1, so the grid selects its second
                // visible cell.
                int id = items.IndexOf(firstItem);
                d.AssetsList.SelectedIndex = id;
            }
            else
            {
                // A value with no visible item, for example "z", or one filtered out by the
                // current category, clears the grid selection.
                d.AssetsList.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Gets or sets the selected category.
        /// </summary>
        public string? SelectedCategory
        {
            get => (string?)GetValue(SelectedCategoryProperty);
            set => SetValue(SelectedCategoryProperty, value);
        }

        /// <summary>
        /// Gets or sets the selected index of the category.
        /// </summary>
        public int SelectedCategoryIndex
        {
            get => (int)GetValue(SelectedCategoryIndexProperty);
            set => SetValue(SelectedCategoryIndexProperty, value);
        }

        /// <summary>
        /// Gets or sets the selected value of the current category.
        /// </summary>
        public string? SelectedValue
        {
            get => (string?)GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the number of columns in the Asset GridView.
        /// </summary>
        public int AssetColumns
        {
            get => (int)GetValue(AssetColumnsProperty);
            set => SetValue(AssetColumnsProperty, value);
        }

        /// <summary>
        /// Gets or sets the height of each asset in the FilterableGrid.
        /// </summary>
        public int? AssetHeight
        {
            get => (int?)GetValue(AssetHeightProperty);
            set => SetValue(AssetHeightProperty, value);
        }

        /// <summary>
        /// Gets or sets the bind value path.
        /// </summary>
        public string? SelectedValuePath
        {
            get => (string?)GetValue(SelectedValuePathProperty);
            set => SetValue(SelectedValuePathProperty, value);
        }

        /// <summary>
        /// Gets or sets the child content.
        /// </summary>
        public UIElement? ChildContent
        {
            get => (UIElement?)GetValue(ChildContentProperty);
            set => SetValue(ChildContentProperty, value);
        }

        /// <summary>
        /// Gets or sets the AddNew template data.
        /// </summary>
        public DataTemplate? AddNewDataTemplate
        {
            get => (DataTemplate?)GetValue(AddNewDataTemplateProperty);
            set => SetValue(AddNewDataTemplateProperty, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether the filter is being applied.
        /// </summary>
        public bool IsFiltering
        {
            get => (bool)GetValue(IsFilteringProperty);
            set => SetValue(IsFilteringProperty, value);
        }

        /// <summary>
        /// Decides which items pass the view filter. With a category set, only items in that
        /// category pass. With no category, nothing passes when HasFilter is true and everything
        /// passes when it is false.
        /// </summary>
        private void OnCollectionViewSourceFilter(object d, FilterEventArgs e)
        {
            if (SelectedCategory != null)
            {
                IDataItem sound = (IDataItem)e.Item;
                // The match ignores case, so category "Nature" accepts an item whose Category is
                // "nature".
                e.Accepted = sound.Category.Equals(SelectedCategory, StringComparison.InvariantCultureIgnoreCase);
            }
            else if (HasFilter)
            {
                // When HasFilter is false, Accepted is left at its default of true, so the whole
                // source shows.
                e.Accepted = false;
            }
        }

        /// <summary>
        /// Gets or sets the groups padding
        /// </summary>
        public Thickness GroupsPadding
        {
            get => (Thickness)GetValue(GroupsPaddingProperty);
            set => SetValue(GroupsPaddingProperty, value);
        }

        /// <summary>
        /// Gets or sets the command to delete the asset.
        /// </summary>
        public ICommand DeleteItemCommand
        {
            get => (ICommand)GetValue(DeleteItemCommandProperty);
            set => SetValue(DeleteItemCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the command to show the asset's path.
        /// </summary>
        public ICommand ShowInFolderCommand
        {
            get => (ICommand)GetValue(ShowInFolderCommandProperty);
            set => SetValue(ShowInFolderCommandProperty, value);
        }


        /// <summary>
        /// Gets or sets the command to select an asset.
        /// </summary>
        public ICommand SelectItemCommand
        {
            get => (ICommand)GetValue(SelectItemCommandProperty);
            set => SetValue(SelectItemCommandProperty, value);
        }

        /// <summary>
        /// Gets or sets the command to create the new asset.
        /// </summary>
        public ICommand AddNewItemCommand
        {
            get => (ICommand)GetValue(AddNewItemCommandProperty);
            set => SetValue(AddNewItemCommandProperty, value);
        }

        private void AssetsList_SelectedItem_DeleteFile(object sender, RoutedEventArgs e)
        {
            // Reads the item from the data context of the clicked template element; a non-item
            // context becomes null and is still passed to CanExecute.
            IDataItem? dataItem = ((FrameworkElement)sender).DataContext as IDataItem;
            // The command runs only if it is bound and its CanExecute accepts the item.
            if (DeleteItemCommand != null && DeleteItemCommand.CanExecute(dataItem))
            {
                DeleteItemCommand.Execute(dataItem);
            }
        }

        private void AssetsList_SelectedItem_ShowInFolder(object sender, RoutedEventArgs e)
        {
            // Works like the delete handler, but forwards the item to ShowInFolderCommand.
            IDataItem? dataItem = ((FrameworkElement)sender).DataContext as IDataItem;
            if (ShowInFolderCommand != null && ShowInFolderCommand.CanExecute(dataItem))
            {
                ShowInFolderCommand.Execute(dataItem);
            }
        }

        /// <summary>
        /// These three fields hold the template parts found on the last press, so ScaleDown can
        /// revert the same elements on release or mouse leave.
        /// </summary>
        private UIElement? selectFrame;
        private UIElement? animationContainer;
        private ScaleTransform? pressScale;
        /// <summary>
        /// A single 100 ms animation is shared by both scale axes, and its To value is switched
        /// between 2 and 1 before each start.
        /// </summary>
        private readonly DoubleAnimation _pressScaleAnimation;

        /// <summary>
        /// Pressing on an asset shows the grabbing cursor when dragging is allowed, then starts the
        /// press highlight.
        /// </summary>
        private void GridAddNew_PreviewMouseLeftButtonDown(object d, MouseButtonEventArgs e)
        {
            if (AllowDrag)
            {
                // The override applies to the whole application until the button-up handler clears
                // it.
                Mouse.OverrideCursor = ToolCursors.Grabbing;
            }
            OnLayerMouseEvent(d);
        }

        /// <summary>
        /// Releasing on an asset clears the drag cursor, runs SelectItemCommand for that asset, and
        /// reverses the press animation.
        /// </summary>
        private void GridAddNew_PreviewMouseLeftButtonUp(object d, MouseButtonEventArgs e)
        {
            if (AllowDrag)
            {
                Mouse.OverrideCursor = null;
            }
            // The item comes from the data context of the element that raised the event.
            IDataItem? sound = ((FrameworkElement)d).DataContext as IDataItem;
            if (SelectItemCommand != null && SelectItemCommand.CanExecute(sound))
            {
                SelectItemCommand.Execute(sound);
            }
            ScaleDown();
        }

        /// <summary>
        /// Releasing on the add-new cell runs AddNewItemCommand instead of the select command, then
        /// reverses the press animation.
        /// </summary>
        private void GridAddNewBorder_PreviewMouseLeftButtonUp(object d, MouseButtonEventArgs e)
        {
            IDataItem? sound = ((FrameworkElement)d).DataContext as IDataItem;
            if (AddNewItemCommand != null && AddNewItemCommand.CanExecute(sound))
            {
                AddNewItemCommand.Execute(sound);
            }
            ScaleDown();
        }

        /// <summary>
        /// The add-new cell uses the same press highlight as an asset cell, but never changes the
        /// cursor.
        /// </summary>
        private void GridAddNewBorder_PreviewMouseLeftButtonDown(object d, MouseButtonEventArgs e)
        {
            OnLayerMouseEvent(d);
        }

        /// <summary>
        /// Finds the selection frame, animation layer and scale transform by name within the
        /// pressed element's scope, shows the frame, and grows the layer.
        /// </summary>
        private void OnLayerMouseEvent(object d)
        {
            // The frame's Visibility is set only when an element with this name exists.
            selectFrame = (UIElement?)((FrameworkElement)d).FindName("PART_AddNewButtonSelectionFrame");
            if (selectFrame != null)
            {
                selectFrame.Visibility = Visibility.Visible;
            }

            animationContainer = (UIElement?)((FrameworkElement)d).FindName("AnimationContainer");
            pressScale = (ScaleTransform?)((FrameworkElement)d).FindName("PressAnimationScale");

            // Animates from the current scale toward 2, doubling the layer's size over 100 ms.
            _pressScaleAnimation.To = 2;

            animationContainer.Opacity = 1;
            // Both axes get the same animation, so the layer grows evenly.
            pressScale?.BeginAnimation(ScaleTransform.ScaleXProperty, _pressScaleAnimation);
            pressScale?.BeginAnimation(ScaleTransform.ScaleYProperty, _pressScaleAnimation);
        }

        /// <summary>
        /// Leaving a cell reverses the press state, so a press that ends outside the cell does not
        /// leave the layer enlarged.
        /// </summary>
        private void GridAddNew_MouseLeave(object d, MouseEventArgs e)
        {
            ScaleDown();
        }

        /// <summary>
        /// Hides the frame, scales the layer back toward 1 and makes it transparent. Before any
        /// press, all three fields are null and nothing here has any effect.
        /// </summary>
        private void ScaleDown()
        {
            if (selectFrame != null)
            {
                selectFrame.Visibility = Visibility.Hidden;
            }

            // The shared animation now targets 1, so it runs back from the current scale, even
            // partway through the press animation.
            _pressScaleAnimation.To = 1;
            pressScale?.BeginAnimation(ScaleTransform.ScaleXProperty, _pressScaleAnimation);
            pressScale?.BeginAnimation(ScaleTransform.ScaleYProperty, _pressScaleAnimation);

            // Opacity drops to 0 right away, while the scale is still animating back down.
            if (animationContainer != null)
            {
                animationContainer.Opacity = 0;
            }
        }
    }
}
