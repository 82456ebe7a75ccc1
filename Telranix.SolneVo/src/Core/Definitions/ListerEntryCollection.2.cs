using System.Collections.ObjectModel;

namespace Telranix.SolneVo.Core.Definitions
{
	/// <summary>
	/// ListerEntryCollection represents a collection of items that represent file or directories.
	/// </summary>
	public class ListerEntryCollection : ObservableCollection<IListerEntry>
	{
	}
}
