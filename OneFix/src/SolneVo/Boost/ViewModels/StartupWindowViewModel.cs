using System.Collections.ObjectModel;
using Telranix.SolneVo.Core.Mvvm;

namespace SolneVo.Boost.ViewModels
{
	/// <summary>
	/// Start page of the shell, shown until a photo is opened: the recently opened files.
	/// </summary>
	public class StartupWindowViewModel : NotificationObject
	{
		private readonly ObservableCollection<string> _recentFiles = new ObservableCollection<string>();

		public ObservableCollection<string> RecentFiles
		{
			get { return _recentFiles; }
		}
	}
}
