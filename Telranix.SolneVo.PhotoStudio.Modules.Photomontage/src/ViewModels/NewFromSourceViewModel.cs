#region Imports

using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Telranix.SolneVo.PhotoStudio.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.Core.DataModel;
using Prism.Commands;
using Prism.Mvvm;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Properties;
using Telranix.SolneVo.Imaging.Helpers;

#endregion

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels
{
    /// <summary>
    /// Class NewFromSourceViewModel.
    /// Implements the <see cref="Prism.Mvvm.BindableBase" />
    /// </summary>
    /// <seealso cref="Prism.Mvvm.BindableBase" />
    class NewFromSourceViewModel : BindableBase
    {
        readonly IFileDialogService _dialogService;

        IDataItem[] _shapesItems;
        DelegateCommand<IDataItem> _deleteFileCommand;
        DelegateCommand<IDataItem> _showInFolderCommand;
        DelegateCommand<IDataItem> _addNewCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewFromSourceViewModel"/> class.
        /// </summary>
        /// <param name="dialogService">The dialog service.</param>
        public NewFromSourceViewModel(IFileDialogService dialogService)
        {
            Trace.PublicMember();

            _dialogService = dialogService;

            // Items from every group are flattened into one array; later edits replace the array
            // rather than changing it, so bindings see a property change.
            var items = MetafileDataSource.Groups.SelectMany(x => x.Items).ToArray();
            GraphicItems = items;
        }

        /// <summary>
        /// Gets the collection of graphic items.
        /// </summary>
        /// <value>The collection of graphic items.</value>
        public IDataItem[] GraphicItems
        {
            get => _shapesItems;
            set => SetProperty(ref _shapesItems, value);
        }

        /// <summary>
        /// Gets the delete file command.
        /// </summary>
        /// <value>The delete file command.</value>
        public DelegateCommand<IDataItem> DeleteFileCommand => _deleteFileCommand
            ?? (_deleteFileCommand = new DelegateCommand<IDataItem>(OnDeleteFile));

        /// <summary>
        /// Gets the show in folder command.
        /// </summary>
        /// <value>The show in folder command.</value>
        public DelegateCommand<IDataItem> ShowInFolderCommand => _showInFolderCommand
            ?? (_showInFolderCommand = new DelegateCommand<IDataItem>(OnShowInFolder));

        /// <summary>
        /// Gets the add new command.
        /// </summary>
        /// <value>The add new command.</value>
        public DelegateCommand<IDataItem> AddNewCommand => _addNewCommand
            ?? (_addNewCommand = new DelegateCommand<IDataItem>(OnAddNew));

        /// <summary>
        /// Called when [delete file].
        /// </summary>
        /// <param name="item">The item.</param>
        private void OnDeleteFile(IDataItem item)
        {
            // The item is removed from the data source first, then filtered out of the local
            // array, which otherwise would not reflect the removal.
            MetafileDataSource.RemoveItem(item.UniqueId);
            GraphicItems = GraphicItems.Except(new[] { item }).ToArray();
        }

        /// <summary>
        /// Called when [show in folder].
        /// </summary>
        /// <param name="item">The item.</param>
        private void OnShowInFolder(IDataItem item)
        {
            // The cast throws if an item other than a MetafileDataItem is passed.
            var pItem = (MetafileDataItem)item;
            _dialogService.ShowFileInFolder(pItem.FullPath);
        }

        /// <summary>
        /// Called when [add new].
        /// </summary>
        /// <param name="item">The item.</param>
        private void OnAddNew(IDataItem item)
        {
            // The item argument is ignored; the import dialog decides what is added. Nothing
            // changes when the import is cancelled or fails.
            if (MetafileDataSource.TryImport(
                StringTable.ImportDialog_Graphics_Title,
                StringTable.ImportDialog_Graphics_Filter,
                true,
                out var newItems))
            {
                // Union drops items already present, so re-importing does not duplicate entries.
                GraphicItems = GraphicItems.Union(newItems).ToArray();
            }
        }
    }
}
