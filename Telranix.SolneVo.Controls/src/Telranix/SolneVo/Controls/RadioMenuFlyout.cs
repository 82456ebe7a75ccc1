/*
 * Menu flyout whose items act as one radio group tracked by SelectedIndex, where -1 means nothing
 * is selected. Selection flows both ways. Setting SelectedIndex checks the matching container and
 * unchecks the previous one, and a user checking or unchecking an item updates SelectedIndex
 * through the Checked and Unchecked handlers. The _internalIndexUpdate flag stops each direction
 * from setting off the other while it runs. After each index change, and when the template is
 * applied, SelectedHeader and SelectedIcon are refreshed from the selected container.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telranix.SolneVo.Controls
{
    public class RadioMenuFlyout : MenuFlyout
    {

        #region Members

        #region  Properties

        /// <summary>
        /// Defaults to -1, meaning no selection. The change callback syncs the containers and the
        /// selected header and icon.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(RadioMenuFlyout), new PropertyMetadata(-1, OnSelectedIndexChanged));

        /// <summary>
        /// Registered read-only with a private key, so the value can only be set through
        /// SelectedHeader's internal setter.
        /// </summary>
        private static readonly DependencyPropertyKey SelectedHeaderPropertyKey = DependencyProperty.RegisterReadOnly("SelectedHeader", typeof(string), typeof(RadioMenuFlyout), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedHeaderProperty = SelectedHeaderPropertyKey.DependencyProperty;

        public static readonly DependencyProperty SelectedIconProperty = DependencyProperty.Register("SelectedIcon", typeof(IconElement), typeof(RadioMenuFlyout), new PropertyMetadata(null));

        #endregion

        #endregion

        #region Methods

        #region Constructors

        static RadioMenuFlyout()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioMenuFlyout), new FrameworkPropertyMetadata(typeof(RadioMenuFlyout)));
        }

        #endregion

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            // RadioMenuItem and Separator items serve as their own containers; any other item is
            // wrapped in a new RadioMenuFlyoutItem.
            return item is RadioMenuItem || item is Separator;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new RadioMenuFlyoutItem();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Refreshes the header and icon once the template exists, because SelectedIndex may
            // have been set before any containers were generated.
            UpdateSelectedValues();
        }

        #region Properties

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        private static void OnSelectedIndexChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            var instance = (RadioMenuFlyout)dependencyObject;
            instance.OnSelectedIndexChanged((int)e.OldValue, (int)e.NewValue);
        }

        protected virtual void OnSelectedIndexChanged(int oldValue, int newValue)
        {
            // If Select made the change, the flag is already set and Select checks the containers
            // itself. Otherwise the flag stops the Checked and Unchecked events raised by
            // CheckContainers from calling Select again.
            if (!_internalIndexUpdate)
            {
                _internalIndexUpdate = true;
                try
                {
                    CheckContainers(newValue, oldValue);
                }
                finally
                {
                    _internalIndexUpdate = false;
                }
            }
            UpdateSelectedValues();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            var container = element as RadioMenuItem;
            if (container != null)
            {
                // A container that arrives already checked claims the selection. Otherwise, a
                // container that arrives at the selected index is checked here, which covers the
                // containers CheckContainers could not reach.
                var index = ItemContainerGenerator.IndexFromContainer(container);
                if (container.IsChecked)
                {
                    Select(index);
                }
                else if (SelectedIndex == index)
                {
                    container.IsChecked = true;
                }

                // The handlers are attached after the sync above, so setting IsChecked there does
                // not come back through Item_Checked.
                container.Checked += Item_Checked;
                container.Unchecked += Item_Unchecked;
            }
        }

        private bool _internalIndexUpdate;
        private void Select(int index)
        {
            // Nothing happens while another update is running or when the index is unchanged.
            if (!_internalIndexUpdate && SelectedIndex != index)
            {
                _internalIndexUpdate = true;
                try
                {
                    var oldIndex = SelectedIndex;
                    // Setting SelectedIndex runs OnSelectedIndexChanged, which skips
                    // CheckContainers because the flag is set but still refreshes the header and
                    // icon. The containers are then checked here.
                    SelectedIndex = index;
                    CheckContainers(SelectedIndex, oldIndex);
                }
                finally
                {
                    _internalIndexUpdate = false;
                }
            }
        }

        /// <summary>
        /// Checks the container at newIndex and unchecks the one at oldIndex. ContainerFromIndex
        /// returns null for containers not yet generated, and those are skipped.
        /// PrepareContainerForItemOverride syncs them later.
        /// </summary>
        private void CheckContainers(int newIndex, int oldIndex)
        {
            if (newIndex != -1 &&
                ItemContainerGenerator.ContainerFromIndex(newIndex) is MenuItem newContainer)
            {
                newContainer.IsChecked = true;
            }

            if (oldIndex != -1 &&
                ItemContainerGenerator.ContainerFromIndex(oldIndex) is MenuItem oldContainer)
            {
                oldContainer.IsChecked = false;
            }
        }

        private void Item_Unchecked(object sender, RoutedEventArgs e)
        {
            // Only unchecking the currently selected item clears the selection; unchecking any
            // other item leaves SelectedIndex alone.
            if (!_internalIndexUpdate && ItemContainerGenerator.IndexFromContainer(sender as DependencyObject) == SelectedIndex)
            {
                Select(-1);
            }
        }

        private void Item_Checked(object sender, RoutedEventArgs e)
        {
            if (!_internalIndexUpdate)
            {
                var index = ItemContainerGenerator.IndexFromContainer(sender as DependencyObject);
                // For example, with item 2 selected, checking item 4 calls Select(4). That sets
                // SelectedIndex to 4, checks item 4 and unchecks item 2, and the flag suppresses
                // the Unchecked event this raises.
                Select(index);
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);

            var container = element as RadioMenuItem;
            if (container != null)
            {
                // Detaching keeps a cleared container from changing this flyout's selection. If it
                // was checked, the selection is reset to -1.
                container.Checked -= Item_Checked;
                container.Unchecked -= Item_Unchecked;

                if (container.IsChecked)
                {
                    Select(-1);
                }
            }
        }

        public string SelectedHeader
        {
            get { return (string)GetValue(SelectedHeaderProperty); }
            internal set { SetValue(SelectedHeaderPropertyKey, value); }
        }

        public IconElement SelectedIcon
        {
            get { return (IconElement)GetValue(SelectedIconProperty); }
            set { SetValue(SelectedIconProperty, value); }
        }

        private MenuItem GetSelectedItem()
        {
            return ItemContainerGenerator.ContainerFromIndex(SelectedIndex) as MenuItem;
        }

        private void UpdateSelectedValues()
        {
            if (SelectedIndex < 0)
            {
                SelectedHeader = null;
                SelectedIcon = null;
                return;
            }

            // If the selected container has not been generated, or is not a MenuItem,
            // SelectedHeader and SelectedIcon keep their current values.
            var menuItem = GetSelectedItem();
            if (menuItem != null)
            {
                // A header that is not a string gives null.
                SelectedHeader = ((HeaderedItemsControl)menuItem).Header as string;
                // SelectedIcon is replaced only when the item has an Icon, with a new
                // IconSourceElement built from the item's IconSource; otherwise it keeps its
                // current value.
                if (menuItem.Icon != null)
                {
                    SelectedIcon = new IconSourceElement { IconSource = menuItem.IconSource };
                }
            }
        }

        #endregion

        #endregion
    }
}
