/*
 * Exposes preset entries, typed as TextureDataItem, through a read-only observable collection.
 */
using System.Collections.ObjectModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

public interface IPresetDataSource
{
    public ReadOnlyObservableCollection<TextureDataItem> Items { get; }
}
