/*
 * Exposes texture items as a read-only collection that raises change notifications.
 */
using System.Collections.ObjectModel;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.DataModel;

public interface ITextureDataSource
{
    public ReadOnlyObservableCollection<TextureDataItem> Items { get; }
}
