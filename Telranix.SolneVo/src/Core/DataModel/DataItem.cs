/*
 * Models one image entry: it resolves the entry's file from zip paths, ".link" files or a list of
 * search paths, decides whether the user owns it and may delete it, and loads its thumbnail
 * lazily. Reading Thumbnail compares a version counter with the version last stored. If the stored
 * thumbnail is out of date, it starts LoadThumbnailAsync and returns an older image until the
 * result arrives. Subclasses supply the search paths and the real image loading by overriding
 * GetSearchPaths and GetThumbnailAsync. Building an item that is a link fails if the link's target
 * file is gone.
 */
using Telranix.SolneVo.Core.Enums;
using Telranix.SolneVo.Core.Helpers;
using Telranix.SolneVo.Core.Mvvm;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Core.DataModel;

/// <summary>
/// Base class for each image that could be shown in the app.
/// This contains information about the image, but also basic management operations.
/// </summary>
public class DataItem : NotificationObject, IDataItem
{
    public static string LinkExtension = ".link";
    public static string ThumbExtension = ".thumb";
    public static string ZipPattern = ".zip/";

    /// <summary>
    /// An item with this id cannot be dragged and has no thumbnail.
    /// </summary>
    public static string PlusID => "PLUS";

    #region Thumbnail loading

    protected static BitmapSource s_placeholder;
    private static BitmapSource s_errorPlaceholder;

    static DataItem()
    {
        // A 1x1 image whose two palette colours are both transparent. Freezing it lets every item
        // share the one instance across threads.
        s_placeholder = new WriteableBitmap(1, 1, 96, 96, PixelFormats.Indexed1, new BitmapPalette(new[] { Colors.Transparent, Colors.Transparent }));
        s_placeholder.Freeze();
        // Same shape as the placeholder, but red, to mark a thumbnail that failed to load.
        s_errorPlaceholder = new WriteableBitmap(1, 1, 96, 96, PixelFormats.Indexed1, new BitmapPalette(new[] { Colors.Red, Colors.Red }));
        s_errorPlaceholder.Freeze();
    }

    internal bool IsThumbBeingGenerated;

    /// <summary>
    /// Set on every item before a reload; the loader clears it on each item it still finds, and
    /// items still flagged afterwards are removed (see DataSource).
    /// </summary>
    internal bool exist;

    /// <summary>
    /// Gives an id that is supposedly unique for the category.
    /// </summary>
    private string _uniqueId;
    private string _title;
    private string _description;
    private string _fileName;
    private string _category;
    private int _priority;
    protected BitmapSource _thumbnail;
    protected BitmapSource _lastThumbnail;
    /// <summary>
    /// This starts one above _lastUpdateTimestamp (0), so a new item counts as out of date and its
    /// first Thumbnail read starts a load.
    /// </summary>
    private int _thumbTimestamp = 1;
    private int _lastUpdateTimestamp;
    private int _lastRequestTimestamp;

    #endregion

    public DataItem(string uniqueId, string fileName, string title)
    {
        UniqueId = uniqueId;
        FileName = fileName;
        Title = title;
        // This runs last because it reads FileName and the user folder. For a link whose target is
        // gone, it deletes the link and throws.
        EnsureLinkTargetExists();
    }

    protected virtual string[] GetSearchPaths()
    {
        return new string[0];
    }

    /// <summary>
    /// Checks in this order: zip paths are returned unchanged, then ".link" files, then rooted
    /// paths as they are. Otherwise it returns the first search path that contains the file, or
    /// null if none does.
    /// </summary>
    public static string GetFullPath(string relativePath, string[] searchPaths)
    {
        if (relativePath == null)
            return null;

        string fullPath = null;
        if (relativePath.Contains(ZipPattern))
        {
            fullPath = relativePath;
            return fullPath;
        }

        if (CommonExtensions.IsExtensionAny(relativePath, new[] { LinkExtension }))
        {
            // The link file sits under the search path that starts with ConfigRoot, and its text
            // content is the path that gets returned.
            fullPath = Path.Combine(searchPaths.First(p => p.StartsWith(DirectoryHelper.ConfigRoot)), relativePath);
            fullPath = File.ReadAllText(fullPath);
            return fullPath;
        }

        if (Path.IsPathRooted(relativePath))
        {
            fullPath = relativePath;
        }
        else
        {
            // The order of searchPaths decides which copy wins when the same relative file exists
            // in several folders.
            foreach (var searchPath in searchPaths)
            {
                var candidate = Path.Combine(searchPath, relativePath);
                if (File.Exists(candidate))
                {
                    fullPath = candidate;
                    break;
                }
            }
        }
        return fullPath;
    }

    public string FullPath => GetFullPath(FileName, GetSearchPaths());

    public virtual bool CanDrag => UniqueId != PlusID;

    public virtual bool CanDelete => IsUser;

    public string UniqueId
    {
        get => _uniqueId;
        protected set => _uniqueId = value;
    }

    public string Title
    {
        get => _title;
        protected set => _title = value;
    }

    public string Description
    {
        get => _description;
        set => _description = value;
    }

    public bool IsPlus => UniqueId == PlusID;

    public bool IsLink => FileName?.EndsWith(LinkExtension) ?? false;

    public string LinkPath => Path.Combine(UserFolder, FileName);

    public string LinkThumbnailPath => LinkPath + ThumbExtension;

    public string LinkTargetPath => File.ReadAllText(LinkPath);

    /// <summary>
    /// A rooted file name marks an item that is not kept in any search folder. Such an item counts
    /// as a user item, and deleting it touches nothing on disk.
    /// </summary>
    public bool IsTemporary => Path.IsPathRooted(FileName);

    public string UserFolder => GetSearchPaths().FirstOrDefault(p => p.StartsWith(DirectoryHelper.ConfigRoot, StringComparison.OrdinalIgnoreCase));

    public virtual bool IsUser
    {
        get
        {
            if (IsLink || IsTemporary)
                return true;
            var userFolder = UserFolder;
            return userFolder != null && File.Exists(Path.Combine(userFolder, FileName));
        }
    }

    protected virtual BitmapSource PlaceholderThumbnail => s_placeholder;

    /// <summary>
    /// For a link, this deletes the ".link" file rather than its target. The companion ".thumb"
    /// file is removed on a best-effort basis, and only the main file's deletion decides the
    /// result.
    /// </summary>
    public virtual bool Delete()
    {
        if (IsUser)
        {
            if (IsTemporary)
                return true;

            var path = IsLink ? LinkPath : FullPath;
            var thumbPath = path + ThumbExtension;
            var deleted = FileHelper.TryDelete(new[] { path });
            FileHelper.TryDelete(new[] { thumbPath });
            return deleted;
        }
        return false;
    }

    protected void EnsureLinkTargetExists()
    {
        if (IsLink)
        {
            var target = LinkTargetPath;
            if (!File.Exists(target))
            {
                Delete();
                throw new FileNotFoundException("File has been moved or deleted", target);
            }
        }
    }

    /// <summary>
    /// This shows the source at once but leaves _lastUpdateTimestamp behind. For example, with
    /// counter 3 and last update 2, the counter becomes 4 and the next read still loads a fresh
    /// image.
    /// </summary>
    public void BeginRegenerateThumbnail(BitmapSource source)
    {
        _thumbTimestamp++;
        _thumbnail = source;
        RaisePropertyChanged(nameof(Thumbnail));
    }

    /// <summary>
    /// This sets both the update and request markers to the new counter value, so no load is
    /// started for this image.
    /// </summary>
    public void SetThumbnail(BitmapSource thumb)
    {
        _thumbTimestamp++;
        _lastUpdateTimestamp = _lastRequestTimestamp = _thumbTimestamp;
        _thumbnail = thumb;
        RaisePropertyChanged(nameof(Thumbnail));
    }

    [JsonIgnore]
    public virtual BitmapSource Thumbnail
    {
        get
        {
            if (UniqueId == PlusID)
                return null;

            // The thumbnail is out of date when none is stored or when the counter has moved past
            // the last stored version.
            if (_thumbnail == null || _lastUpdateTimestamp < _thumbTimestamp)
            {
                LoadThumbnailAsync(_thumbTimestamp);
                // While loading, this shows the last image that finished loading, or the
                // transparent placeholder before any load has finished.
                return _lastThumbnail ?? s_placeholder;
            }
            return _thumbnail;
        }
    }

    /// <summary>
    /// This skips requests that are not newer than the last one. For example, two reads at counter
    /// 5 start only one load.
    /// </summary>
    protected virtual async void LoadThumbnailAsync(int timestamp)
    {
        if (_lastRequestTimestamp >= timestamp)
            return;
        _lastRequestTimestamp = timestamp;

        try
        {
            // A null result is shown as the red error image.
            var thumb = await GetThumbnailAsync() ?? s_errorPlaceholder;
            // If the counter moved during the await, the result is stale and is dropped.
            if (timestamp == _thumbTimestamp)
            {
                _lastUpdateTimestamp = _thumbTimestamp;
                _thumbnail = thumb;
                _lastThumbnail = _thumbnail;
                RaisePropertyChanged(nameof(Thumbnail));
            }
        }
        catch (OperationCanceledException)
        {
        }
        catch
        {
            // Any failure other than cancellation shows the red image and marks it current, so it
            // is not retried until the counter changes.
            _lastUpdateTimestamp = _thumbTimestamp;
            _thumbnail = s_errorPlaceholder;
            _lastThumbnail = _thumbnail;
            RaisePropertyChanged(nameof(Thumbnail));
        }
    }

    protected virtual async Task<BitmapSource> GetThumbnailAsync()
    {
        // By default the transparent placeholder is returned; subclasses override this to produce
        // real images.
        return await Task.FromResult(s_placeholder);
    }

    public string FileName
    {
        get => _fileName;
        set => _fileName = value;
    }

    public string Category
    {
        get => _category;
        set => _category = value;
    }

    public int Priority
    {
        get => _priority;
        set => _priority = value;
    }

    public bool HasMenu => CanDelete;

    private readonly Size _size;
    private bool _canAddNew;

    public virtual Size Size => _size;

    public bool CanAddNew
    {
        get => _canAddNew;
        set => _canAddNew = value;
    }

    public override string ToString()
    {
        return Title;
    }

    #region State
    private DataItemState _state;

    /// <summary>
    /// The state of the item.
    /// </summary>
    public DataItemState State
    {
        get => _state;
        set => SetAndRaisePropertyChanged(ref _state, value);
    }
    #endregion
}
