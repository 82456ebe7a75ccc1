using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Linq;

namespace Telranix.SolneVo.Core.DataModel;

/// <summary>
/// Advanced observable collection of items that converts DataItems to their Category.
/// If multiple dataitems are the same, this does not contain multiple instances, it coalesces equality.
/// </summary>
public class DataItemCategoryCollection : ObservableCollectionConverter<IDataItem, string>
{
    public DataItemCategoryCollection(IEnumerable<IDataItem> items)
        : base(items)
    {
    }

    protected override string Convert(IDataItem value)
    {
        return value.Category;
    }

    protected override void CopyCollection(IEnumerable<IDataItem> items, DeferrableObservableCollection<string> destination)
    {
        using (destination.DeferRefresh())
        {
            destination.Clear();
            // Ordering before Distinct keeps each category at the position of its lowest-priority
            // item. Example: priorities A=2, B=1, A=0 give A, B.
            foreach (var category in items.OrderBy(i => i.Priority).Select(b => Convert(b)).Distinct())
                destination.Add(category);
        }
    }

    protected override void ForwardCollectionChanged(IEnumerable<IDataItem> items, DeferrableObservableCollection<string> destination, NotifyCollectionChangedEventArgs args)
    {
        // Any change rebuilds the whole list, since one added or removed item can change both
        // membership and order.
        CopyCollection(items, destination);
    }
}
