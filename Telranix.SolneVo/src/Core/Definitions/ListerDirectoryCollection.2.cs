using System.Collections.ObjectModel;

namespace Telranix.SolneVo.Core.Definitions
{
	/// <summary>
	/// ListerDirectoryCollection represents a collection of items that represent directories.
	/// </summary>
	public class ListerDirectoryCollection : ObservableCollection<IListerDirectory>
	{
	}
}
