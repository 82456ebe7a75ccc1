/*
 * Exposes frame items as a read-only observable collection, so consumers see changes but cannot
 * edit it.
 */
using System.Collections.ObjectModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

public interface IFrameDataSource
{
    public ReadOnlyObservableCollection<FrameDataItem> Items { get; }
}
