/*
 * Hosts breadcrumbs in a ToolBar and wraps each item in a BreadcrumbBarItem container unless the
 * item already is one. A container gets a back-reference to the bar when it is prepared and loses
 * it when it is cleared. That reference lets the container's button clicks reach RaiseItemClicked
 * and come out as ItemClicked. IsLast is set on each container when it is prepared, and it is set
 * again by index after every items or source change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Provides data for the <see cref="BreadcrumbBar.ItemClicked"/> event.
    /// </summary>
    public sealed class BreadcrumbBarItemClickedEventArgs : EventArgs
    {
        private readonly object _item;

        /// <summary>
        /// Initializes a new instance of the <see cref="BreadcrumbBarItemClickedEventArgs" /> class.
        /// </summary>
        /// <param name="item">The clicked item</param>
        public BreadcrumbBarItemClickedEventArgs(object item) : base()
        {
            _item = item;
        }

        /// <summary>
        /// Gets the clicked <see cref="BreadcrumbBarItem"/>.
        /// </summary>
        public object Item => _item;
    }

    /// <summary>
    /// A control that represents a bar of breadcrumbs.
    /// </summary>
    public class BreadcrumbBar : ToolBar
    {
        /// <summary>
        /// Initializes static members of the <see cref="BreadcrumbBar" /> class.
        /// </summary>
        static BreadcrumbBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BreadcrumbBar), new FrameworkPropertyMetadata(typeof(BreadcrumbBar)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Items that are already BreadcrumbBarItem instances serve as their own containers; any
        /// other item gets a new BreadcrumbBarItem from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return (item is BreadcrumbBarItem);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new BreadcrumbBarItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);

            if (element is BreadcrumbBarItem breadcrumb)
            {
                // The back-reference is what lets the container's click handler call
                // RaiseItemClicked on this bar.
                breadcrumb.SetParent(this);
                // The item is compared by reference with the final entry, so if the same object
                // appears twice in Items, both of its containers are marked last here.
                breadcrumb.IsLast = ReferenceEquals(item, Items[Items.Count - 1]);
            }
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
            if (element is BreadcrumbBarItem breadcrumb)
            {
                // Removing the back-reference stops a cleared container from forwarding clicks to
                // this bar.
                breadcrumb.SetParent(null);
            }
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            // A new source changes which item is last, so the flags on existing containers are set
            // again.
            this.NotifyItemsChanged();
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            // Adding or removing items moves the last position, so the flags on existing
            // containers are set again.
            this.NotifyItemsChanged();
        }

        private void NotifyItemsChanged()
        {
            // Holds the item count; the last index is lastIndex - 1.
            int lastIndex = Items.Count;

            for (int count = 0; count < lastIndex; count++)
            {
                // Example: appending C to [A, B] turns off B's IsLast here. C's container may not
                // exist yet, in which case this returns null and C gets its flag when it is
                // prepared.
                if (ItemContainerGenerator.ContainerFromIndex(count) is BreadcrumbBarItem breadcrumb)
                {
                    breadcrumb.IsLast = count == lastIndex - 1;
                }
            }
        }

        /// <summary>
        /// Occurs when one of the BreadcrumbBar's child BreadcrumbBarItems is clicked.
        /// </summary>
        public event TypedEventHandler<BreadcrumbBar, BreadcrumbBarItemClickedEventArgs> ItemClicked;

        internal void RaiseItemClicked(BreadcrumbBarItem item)
        {
            // The event args carry the BreadcrumbBarItem container, not the underlying data item.
            ItemClicked?.Invoke(this, new BreadcrumbBarItemClickedEventArgs(item));
        }
    }
}
