/*
 * Shows a flat list of text items gathered from every group of TextDataSource, with commands to
 * delete an item, reveal its file in a folder, or add a new text. When the theme changes, every
 * item in TextDataSource.Items regenerates its thumbnail. Commands are created lazily on first
 * access and reused afterward.
 */
using System;
using System.Linq;
using Telranix.SolneVo.Controls.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Commands;
using Telranix.SolneVo.PhotoStudio.Modules.Photomontage.DataModel;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Telranix.SolneVo.Core.DataModel;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
 
namespace PhotomontageSupport
{
    class TextLibraryViewModel : BindableBase
    {
        private readonly IFileDialogService _fileDialogService;
        private IDataItem[] _texts;
        private DelegateCommand<IDataItem> _deleteItemCommand;
        private DelegateCommand<IDataItem> _showInFolderCommand;
        private DelegateCommand<IDataItem> _addNewCommand;

        public TextLibraryViewModel(IFileDialogService fileDialogService, IEventAggregator eventAggregator)
        {
            _fileDialogService = fileDialogService;

            // ToArray takes a copy, so items added to the source later do not appear until Texts
            // is assigned again.
            Texts = TextDataSource.Groups.SelectMany(x => x.Items).ToArray();

            eventAggregator.GetEvent<ThemeChangedEvent>().Subscribe(() =>
            {
                foreach (var item in TextDataSource.Items)
                {
                    item.BeginRegenerateThumbnail(null);
                }
            });
        }

        /// <summary>
        /// Gets the Texts user data.
        /// </summary>
        public IDataItem[] Texts
        {
            get => _texts;
            set => SetProperty(ref _texts, value);
        }

        /// <summary>
        /// The ??= creates each command once and caches it in its field.
        /// </summary>
        public DelegateCommand<IDataItem> DeleteFileCommand => _deleteItemCommand ??= new DelegateCommand<IDataItem>(item =>
        {
            TextDataSource.RemoveItem(item.UniqueId);
            // Reassigning raises a property change for the list. Except also yields distinct
            // items, so duplicate entries collapse to one.
            Texts = Texts.Except(new[] {item}).ToArray();
        });

        public DelegateCommand<IDataItem> ShowInFolderCommand => _showInFolderCommand ??= new DelegateCommand<IDataItem>(item =>
        {
            // The cast requires a TextDataItem; any other IDataItem throws InvalidCastException.
            _fileDialogService.ShowFileInFolder(((TextDataItem)item).FullPath);
        });

        public DelegateCommand<IDataItem> AddNewCommand => _addNewCommand ??= new DelegateCommand<IDataItem>(_ =>
        {
            // The command parameter is ignored; the AddText command runs with no parameter or
            // target.
            PhotomontageCommands.AddText.TryExecute(null, null);
        });
    }
}
