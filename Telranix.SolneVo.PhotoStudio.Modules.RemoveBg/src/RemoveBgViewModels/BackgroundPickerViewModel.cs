/*
 * Lets the user choose an image background for a photo and previews each choice on the current
 * picture. LoadImages fills Images lazily with the user's saved backgrounds, led by an add-new
 * tile, and then the embedded ones; every real item starts in the Processing state. ApplyMask
 * later replaces each Processing thumbnail with a preview that combines the source image, the
 * modified image and that background, then marks the item Completed. The commands delete, reveal,
 * select or add user backgrounds, and selection is written through ModifySettings. DataBind maps
 * the current settings back to SelectedCategory and SelectedImage.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core.DataModel;
using DataItem = Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models.DataItem;
using Telranix.SolneVo.Core.Enums;
using Telranix.SolneVo.Core.Helpers;
using Telranix.SolneVo.PhotoStudio.Core.AggregationEvents;
using Telranix.SolneVo.PhotoStudio.Core.Enums;
using Telranix.SolneVo.PhotoStudio.Core.Services;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Properties;
using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;
using Prism.Commands;
using Prism.Events;

namespace RemoveBgViewModels;

internal class BackgroundPickerViewModel : BackgroundEditorViewModel
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IFileDialogService _fileWorker;
    private readonly IFileService _fileService;
    private readonly IEmbeddedResourcesService _embeddedResourcesService;
    private DelegateCommand<IDataItem> _deleteFileCommand;
    private DelegateCommand<IDataItem> _showInFolderCommand;
    private DelegateCommand<IDataItem> _selectBackgroundCommand;
    private DelegateCommand<IDataItem> _addNewBackgroundCommand;
    private string _selectedImage;
    private int _selectedCategoryIndex;
    private string _selectedCategory;
    private readonly object _applyMaskLock = new object();

    public BackgroundPickerViewModel(IImageSettingsService imageSettingsService, IEventAggregator eventAggregator,
        IArtBoardImageStorage artBoardImageStorage, IImageProcessor imageProcessor, IFileDialogService fileWorker,
        IFileService fileService, IEmbeddedResourcesService embeddedResourcesService)
        : base(imageSettingsService, eventAggregator, artBoardImageStorage, imageProcessor)
    {
        // The category index starts at 1 rather than at the first entry.
        _selectedCategoryIndex = 1;
        _eventAggregator = eventAggregator;
        _fileWorker = fileWorker;
        _fileService = fileService;
        _embeddedResourcesService = embeddedResourcesService;
    }

    protected override void LoadImages(BitmapSource sourceImage)
    {
        // User items come first, with the add-new tile at their head, and the embedded items
        // follow; Union drops any item equal to one already yielded.
        Images = new ObservableCollection<IDataItem>(LoadMyBackgroundItems().Union(LoadEmbeddedBackgroundItems()));
    }

    protected override void DataBind(ImageSettings settings)
    {
        var background = settings.Background as BackgroundImageSettings;
        // The non-null UniqueId check stops the add-new tile, which has no UniqueId, from matching
        // when the background is not an image or has no path.
        var _foundImage = Images.FirstOrDefault(x => x.UniqueId != null && x.UniqueId == background?.ImagePath);
        // With no match, for example under a colour background or after the file was deleted, the
        // localized Black category is selected.
        SelectedCategory = _foundImage?.Category ?? StringTable.ResourceManager.GetString("Black");
        SelectedImage = background?.ImagePath;
    }

    private IEnumerable<IDataItem> LoadEmbeddedBackgroundItems()
    {
        // Each key serves as both the thumbnail folder name and the resource key for the localized
        // category label.
        foreach (var type in new[] { "Black", "White", "Paint" })
        {
            foreach (var resource in _embeddedResourcesService.ReadDirectory("Resources\\Images\\thumbnails\\" + type, null))
            {
                yield return new DataItem
                {
                    Category = StringTable.ResourceManager.GetString(type),
                    UniqueId = Path.Combine(resource.Path.Replace("thumbnails", "original"), resource.Name + ".jpg"),
                    Thumbnail = resource.Stream.ConvertToBitmapImageSafe(),
                    State = DataItemState.Processing
                };
            }
        }
    }

    private IEnumerable<IDataItem> LoadMyBackgroundItems()
    {
        // The add-new tile is Completed from the start, so ApplyMask never renders a preview for
        // it; int.MinValue is the lowest possible Priority.
        yield return new DataItem
        {
            Category = StringTable.MyBackgrounds,
            CanAddNew = true,
            Priority = int.MinValue,
            State = DataItemState.Completed
        };

        var originalFileNames = _fileService.GetAppDirectoryFiles("background");

        foreach (var file in originalFileNames)
        {
            // The stream is disposed at the end of each loop pass, which runs only when
            // enumeration moves past the yielded item.
            using var stream = _fileService.Read(file);
            var thumbnail = stream.ConvertToBitmapImageSafe(128);
            // A file that cannot be decoded is skipped without any message.
            if (thumbnail == null)
                continue;

            yield return new MyBackgroundDataItem
            {
                Category = StringTable.MyBackgrounds,
                UniqueId = file,
                HasMenu = true,
                Thumbnail = thumbnail,
                State = DataItemState.Processing
            };
        }
    }

    protected override void ApplyMask(BitmapSource sourceImage, BitmapSource modifiedImage)
    {
        // The lock keeps overlapping calls, such as the one started with Task.Run after adding a
        // file, from rendering the same items; ToList iterates over a snapshot, so items added to
        // Images during the loop do not break it.
        lock (_applyMaskLock)
        foreach (var _dataItem in Images.ToList().Where(x => x.State == DataItemState.Processing).Cast<DataItem>())
        {
            //Lets find out what is the background thumbnail...
            var thumbnailImage = _dataItem is MyBackgroundDataItem
                ? ((MyBackgroundDataItem)_dataItem).Thumbnail
                : _embeddedResourcesService.ReadStream(_dataItem.UniqueId, null).ConvertToBitmapImageSafe(128);

            _dataItem.Thumbnail = ImageProcessor.ChangeBackgroundAndResizeItBefore(sourceImage, thumbnailImage, modifiedImage);
            // Once an item is Completed it is skipped by later passes, so a thumbnail that already
            // holds a preview is never used again as a background.
            _dataItem.State = DataItemState.Completed;
        }
    }

    /// <summary>
    /// Each command is created on first access and then cached.
    /// </summary>
    public DelegateCommand<IDataItem> DeleteFileCommand => _deleteFileCommand ??= new DelegateCommand<IDataItem>(RemoveFile);

    public DelegateCommand<IDataItem> ShowInFolderCommand => _showInFolderCommand ??= new DelegateCommand<IDataItem>(ShowInFolder);

    public DelegateCommand<IDataItem> SelectBackgroundCommand => _selectBackgroundCommand ??= new DelegateCommand<IDataItem>(SetSelectedBackgroundImage);

    public DelegateCommand<IDataItem> AddNewBackgroundCommand => _addNewBackgroundCommand ??= new DelegateCommand<IDataItem>(AddMyNewBackgroundImage);

    public string SelectedImage
    {
        get => _selectedImage;
        set => SetProperty(ref _selectedImage, value);
    }

    public int SelectedCategoryIndex
    {
        get => _selectedCategoryIndex;
        set => SetProperty(ref _selectedCategoryIndex, value);
    }

    public string SelectedCategory
    {
        get => _selectedCategory;
        set => SetProperty(ref _selectedCategory, value);
    }


    #region Button Commands

    /// <summary>
    /// Falls back to a transparent solid colour so that the settings no longer refer to an image.
    /// </summary>
    private void ResetSelectedImage() => ModifySettings(settings => settings.Background = new BackgroundColorSettings
    {
        Type = ImageColorType.SolidColor,
        Color = new ColorSettings
        {
            StartColor = Colors.Transparent
        }
    });

    private void RemoveFile(IDataItem item)
    {
        Images.Remove(item);
        _fileService.Delete(item.UniqueId);

        // Resetting here keeps the applied settings from pointing at the file that was just
        // deleted.
        if (SelectedImage == item.UniqueId)
        {
            ResetSelectedImage();
        }
    }

    private void ShowInFolder(IDataItem item) => _fileWorker.ShowFileInFolder(item.UniqueId);

    private void SetSelectedBackgroundImage(IDataItem item)
    {
        // A command parameter can arrive as null, and then the settings are left unchanged.
        if (item == null)
            return;

        ModifySettings(settings =>
        {
            settings.Background = new BackgroundImageSettings
            {
                ImagePath = item.UniqueId,
                Type = item is MyBackgroundDataItem
                    ? BackgroundImageType.UserDefinedImage
                    : BackgroundImageType.PredefinedImage
            };
        });
    }

    private void AddMyNewBackgroundImage(IDataItem _)
    {
        // A cancelled dialog leaves everything unchanged.
        if (!_fileWorker.OpenFileDialog()) return;

        using var stream = _fileService.Read(_fileWorker.FilePath);
        var thumbnail = stream.ConvertToBitmapImageSafe(128);

        // The file is decoded before it is copied, so an unreadable file never reaches the app
        // directory and the user sees an error dialog instead.
        if (thumbnail == null)
        {
            _eventAggregator.GetEvent<InformationDialogRequestedEvent>().Publish(new InformationDialogRequestedPayload
            {
                Severity = ContentDialogSeverity.Error,
                Title = StringTable.UserDefinedImageAdd,
                Message = StringTable.UserDefinedImageBadFormat
            });
            return;
        }
        // uniqueId is the path returned for the copy, not the picked file, so delete and
        // show-in-folder act on the app's copy.
        var uniqueId = _fileService.CopyToAppDirectory(_fileWorker.FilePath, "background");

        Images.Add(new MyBackgroundDataItem
        {
            Category = StringTable.MyBackgrounds,
            UniqueId = uniqueId,
            HasMenu = true,
            Thumbnail = thumbnail,
            State = DataItemState.Processing
        });
        // The preview is rendered on a thread-pool thread without being awaited; only the new item
        // is still Processing and gets rendered.
        Task.Run(() => ApplyMaskAndRefresh());

        // A bare item is enough here because SetSelectedBackgroundImage reads only UniqueId and
        // the item's type.
        SetSelectedBackgroundImage(new MyBackgroundDataItem { UniqueId = uniqueId });
    }

    #endregion
}
