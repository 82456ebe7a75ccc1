#region Imports

using System.Windows;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Prism.Commands;
using Prism.Mvvm;

#endregion

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    /// <summary>
    /// Class PropsViewModel.
    /// Implements the <see cref="Prism.Mvvm.BindableBase" />
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    class PropsViewModel : BindableBase
    {
        #region Fields

        readonly IFileDialogService _fileDialogService;

        #endregion

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public PropsViewModel(IFileDialogService fileDialogService)
        {
            Trace.PublicMember();

            _fileDialogService = fileDialogService;
        }

        #endregion

        #region Commands

        private DelegateCommand<IDataItem> _deleteFileCommand;
        private DelegateCommand<IDataItem> _showInFolderCommand;
        private DelegateCommand _addNewCommand;
        private DelegateCommand _addNewAndRemoveBackgroundCommand;

        /// <summary>
        /// Gets the delete file command.
        /// </summary>
        public DelegateCommand<IDataItem> DeleteFileCommand => _deleteFileCommand
            ?? (_deleteFileCommand = new DelegateCommand<IDataItem>(OnDeleteFile));

        /// <summary>
        /// Gets the show in folder command.
        /// </summary>
        public DelegateCommand<IDataItem> ShowInFolderCommand => _showInFolderCommand
            ?? (_showInFolderCommand = new DelegateCommand<IDataItem>(OnShowInFolder));

        /// <summary>
        /// Gets the add new command.
        /// </summary>
        public DelegateCommand AddNewCommand => _addNewCommand
            ?? (_addNewCommand = new DelegateCommand(OnAddNew));

        /// <summary>
        /// Gets the add new(bkgnd removed) command.
        /// </summary>
        public DelegateCommand AddNewAndRemoveBackgroundCommand => _addNewAndRemoveBackgroundCommand
            ?? (_addNewAndRemoveBackgroundCommand = new DelegateCommand(OnAddNewAndRemoveBackground));


        /// <summary>
        /// Called when [delete file].
        /// </summary>
        /// <param name="item">The item.</param>
        private void OnDeleteFile(IDataItem item)
        {
            // Unlike the graphics panel there is no local list to update; Images reads the
            // source's collection directly.
            PropDataSource.RemoveItem(item.UniqueId);
        }

        /// <summary>
        /// Called when [show in folder].
        /// </summary>
        /// <param name="item">The item.</param>
        private void OnShowInFolder(IDataItem item)
        {
            // The cast throws if an item other than a PropDataItem is passed.
            var pItem = (PropDataItem)item;
            _fileDialogService.ShowFileInFolder(pItem.FullPath);
        }

        /// <summary>
        /// Called when [add new].
        /// </summary>
        private void OnAddNew()
        {
            // Only PNG and JPEG files are offered; the extra output from the filter helper is not
            // used.
            var filter = FilterHelperEx.GetOpenImageFileFilter(new[] { ".png", ".jpg" }, true, out var _);

            // The imported items are discarded here because the Images collection already exposes
            // the data source's contents.
            PropDataSource.TryImport(
                StringTable.ImportDialog_Images_Title,
                filter,
                true,
                out _);
        }

        private void OnAddNewAndRemoveBackground()
        {
            var filter = FilterHelperEx.GetOpenImageFileFilter(new[] { ".png", ".jpg" }, true, out var _);

            // Same dialog and filter as a plain import, but imported images go through background
            // cut-out.
            PropDataSource.Instance.TryImportWithCutout(
                StringTable.ImportDialog_Images_Title,
                filter, true, out _, null);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the collection of photomontage images.
        /// </summary>
        /// <value>The collection of photomontage images.</value>
        public System.Collections.ObjectModel.ReadOnlyObservableCollection<PropDataItem> Images => PropDataSource.Items;

        #endregion
    }
}
