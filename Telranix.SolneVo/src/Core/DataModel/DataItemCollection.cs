using System.Collections.ObjectModel;
using Telranix.SolneVo.Core.Helpers;
using System.Windows;

using Telranix.SolneVo.Constants;

namespace Telranix.SolneVo.Core.DataModel;

/// <summary>
/// Represents an observable collection of data items.
/// </summary>
public class DataItemCollection<TDataItem> : DeferrableObservableCollection<TDataItem> where TDataItem : DataItem
{
}
