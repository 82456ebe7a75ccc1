/*
 * ListView is a ListViewBase whose container for each item is a ListViewItem. Items that are
 * already ListViewItem instances are used as they are, and any other item is wrapped in a new one.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class ListView : ListViewBase
    {
        static ListView()
        {
            // This points theme lookup at a style keyed by ListView, so the control does not take
            // on the base class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListView), new FrameworkPropertyMetadata(typeof(ListView)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListViewItem();
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            // Prepare and Clear only forward to the base, so containers are set up exactly as
            // ListViewBase does it.
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            base.ClearContainerForItemOverride(element, item);
        }
    };
}
