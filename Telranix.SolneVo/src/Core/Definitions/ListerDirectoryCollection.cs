/*
 * Observable list of IListerDirectory items that raises change notifications on add and remove.
 */
using System.Collections.ObjectModel;

namespace Telranix.SolneVo.Core.Definitions;

public class ListerDirectoryCollection : ObservableCollection<IListerDirectory>
{
}
