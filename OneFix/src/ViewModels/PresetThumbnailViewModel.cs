using System.Collections.Generic;
using System.Collections.ObjectModel;
using SolneVo.OneFix.Models;
using Telranix.SolneVo.Core.Mvvm;

namespace OneFix.ViewModels
{
	/// <summary>
	/// A preset as shown in the preset lists: marked as favourite or not, and whether its group is
	/// folded.
	/// </summary>
	public class PresetThumbnailViewModel : NotificationObject
	{
		private bool _favoriteButtonStatus;
		private bool _groupDisplayStatus;

		public PresetThumbnailViewModel(Preset preset)
		{
			Preset = preset;
		}

		public Preset Preset { get; }

		public bool FavoriteButtonStatus
		{
			get { return _favoriteButtonStatus; }
			set { SetAndRaisePropertyChanged(ref _favoriteButtonStatus, value); }
		}

		/// <summary>
		/// True when the group of this preset is folded.
		/// </summary>
		public bool GroupDisplayStatus
		{
			get { return _groupDisplayStatus; }
			set { SetAndRaisePropertyChanged(ref _groupDisplayStatus, value); }
		}
	}

	/// <summary>
	/// Observable list of one preset group.
	/// </summary>
	public class ObservableMangoCollection<T> : ObservableCollection<T>
	{
		public ObservableMangoCollection()
		{
		}

		public ObservableMangoCollection(IEnumerable<T> items)
			: base(items)
		{
		}
	}
}
