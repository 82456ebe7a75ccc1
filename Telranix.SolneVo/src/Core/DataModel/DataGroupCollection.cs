using System.Collections.ObjectModel;

namespace Telranix.SolneVo.Core.DataModel
{
	/// <summary>
	/// Collection of generic groups.
	/// </summary>
	public class DataGroupCollection<TDataItem> : ObservableCollection<DataGroup<TDataItem>>
		where TDataItem : DataItem
	{
	}
}
