/*
 * Lists the sky library and tracks the chosen sky, whose id lives in the document's sky settings
 * rather than in this class. Commands delete, reveal or import sky files; deleting the chosen sky
 * first moves the choice to another sky. A listener on Settings.Sky keeps SkyId in step while
 * initialized, and any change of active view resets the category to index 1.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Documents;
using Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.DataModel;
using Prism.Commands;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Licensing
{
	internal class SkyLibraryViewModel : SkyReplacementViewModelBase
	{
		private DelegateCommand<DataItem> _deleteFileCommand;

		private DelegateCommand<DataItem> _showInFolderCommand;

		private DelegateCommand<DataItem> _addNewCommand;

		/// <summary>
		/// Starts at 1, the same index the active-view handler resets to.
		/// </summary>
		private int _selectedCategoryIndex = 1;

		/// <summary>
		/// Reads the shared static data source, so every instance lists the same items.
		/// </summary>
		public IEnumerable Skies => DataSource<SkyDataSource, SkyDataItem>.Items;

		public int SelectedCategoryIndex
		{
			get
			{
				return _selectedCategoryIndex;
			}
			set
			{
				SetProperty(ref _selectedCategoryIndex, value, "SelectedCategoryIndex");
			}
		}

		public string SkyId
		{
			get
			{
				// Read from the settings, so an undo of a sky pick, which sets the settings back,
				// shows in the list when the listener added in OnInitialized raises SkyId.
				return Settings?.Sky.SkyId;
			}
			set
			{
				// Settings is pushed only when the value differs from it and Settings exists; the
				// settings then raise SkyId through that listener.
				if (Settings != null && Settings.Sky.SkyId != value)
				{
					Settings.Sky.SkyId = value;
				}
			}
		}

		/// <summary>
		/// Each command is built on first access and then reused.
		/// </summary>
		public DelegateCommand<DataItem> DeleteFileCommand => _deleteFileCommand ?? (_deleteFileCommand = new DelegateCommand<DataItem>(DeleteSelectedSkyElement));

		public DelegateCommand<DataItem> ShowInFolderCommand => _showInFolderCommand ?? (_showInFolderCommand = new DelegateCommand<DataItem>(ShowSelectedSkyElementInFolder));

		public DelegateCommand<DataItem> AddNewCommand => _addNewCommand ?? (_addNewCommand = new DelegateCommand<DataItem>(AddNew));

		public SkyLibraryViewModel(IViewService viewService)
			: base(viewService)
		{
			viewService.ActiveViewChanged += View_ActiveViewChanged;
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();
			AddPropertyListeners(Settings.Sky, null, "SkyId");
		}

		protected override void OnUninitialized()
		{
			RemoveAllPropertyListeners();
			base.OnUninitialized();
		}

		private void DeleteSelectedSkyElement(DataItem item)
		{
			// The replacement is the first other non-Plus sky in the deleted item's category, else
			// the first other non-Plus sky in any category, else null. For example, deleting the
			// chosen sky in a category that holds one other non-Plus sky selects that sky.
			if (item.UniqueId == SkyId)
			{
				// The comparison is by reference, so only this exact item is excluded.
				IEnumerable<SkyDataItem> candidates = DataSource<SkyDataSource, SkyDataItem>.Items.Where((SkyDataItem i) => i != item && !i.IsPlus);
				SkyDataItem skyDataItem = candidates.FirstOrDefault((SkyDataItem i) => i.Category == item.Category);
				if (skyDataItem == null)
				{
					skyDataItem = candidates.FirstOrDefault();
				}
				SkyId = skyDataItem?.UniqueId;
			}
			// Runs after SkyId has moved, so the selection is already off this item when it is
			// removed.
			DataSource<SkyDataSource, SkyDataItem>.RemoveItem(item.UniqueId);
		}

		internal void SelectFirstNonPlusSky()
		{
			SkyDataItem skyDataItem = DataSource<SkyDataSource, SkyDataItem>.Items.Where((SkyDataItem i) => !i.IsPlus).FirstOrDefault();
			SkyId = skyDataItem?.UniqueId;
		}

		private void ShowSelectedSkyElementInFolder(DataItem item)
		{
			FileHelper.ShowInExplorer(item.FullPath);
		}

		private void AddNew(IDataItem item)
		{
			// Builds the file-dialog filter from the available image codecs; the second result is
			// discarded.
			string extension = Telranix.SolneVo.Imaging.Helpers.FilterHelperEx.GetCodecBasedImageFileFilter(false, out var _, false);
			if (DataSource<SkyDataSource, SkyDataItem>.TryImport(Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Properties.StringTable.ImportDialog_Skies_Title, extension, true, out var importeddItems, null))
			{
				// The first imported item becomes the chosen sky; First throws if the import
				// reports success with no items.
				SkyId = importeddItems.First().UniqueId;
			}
		}

		private void View_ActiveViewChanged(object sender, ViewChangedEventArgs e)
		{
			SelectedCategoryIndex = 1;
		}
	}
}
