/*
 * GridView is a ListViewBase whose container for each item is a GridViewItem. Items that are
 * already GridViewItem instances are used as they are, and any other item is wrapped in a new one.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public class GridView : ListViewBase
    {
        static GridView()
        {
            // This points theme lookup at a style keyed by GridView, so the control does not take
            // on the base class style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridView), new FrameworkPropertyMetadata(typeof(GridView)));
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is GridViewItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new GridViewItem();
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
