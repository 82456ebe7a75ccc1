/*
 * Describes one file-system entry for the photo lister, filled from a path or a special folder
 * when it is built, and loads its thumbnail in the background on first read. The constructors read
 * creation time, attributes and, for files only, length and the OneDrive offline flag, then pick a
 * display name, with special-folder paths recognised through a shared static map. The Thumbnail
 * getter returns a placeholder at once and starts LoadThumbnailAsync, which swaps in the real
 * image and raises a change notification when done. Three rank fields keep that load from starting
 * twice and let a cancelled load be retried.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Definitions;
using Telranix.SolneVo.Core.Helpers;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.PhotoStudio.Core.Helpers;

namespace Telranix.SolneVo.PhotoStudio.Core.Models.Lister
{
    /// <summary>
    /// Represents a file entry
    /// </summary>
    public class ListerEntry : NotificationObject, IListerEntry
    {
        /// <summary>
        /// Shared by every entry, so cancelling this one source stops all pending thumbnail loads
        /// at once.
        /// </summary>
        protected static CancellationTokenSource s_currentCancellationTokenSource = new CancellationTokenSource();

        /// <summary>
        /// Maps a special folder's path, as Environment.GetFolderPath returns it, to its enum
        /// value; the static constructor fills it once for the whole type.
        /// </summary>
        protected static Dictionary<string, Environment.SpecialFolder> s_specialFolders = new Dictionary<string, Environment.SpecialFolder>();

        private string m_FullName;
        private string m_Name;
        private string m_DisplayName;
        private long m_length;

        public long Length
        {
            get { return m_length; }
            private set { m_length = value; }
        }
        private DateTime m_dateTaken;
        private DateTime m_createDate;
        public DateTime CreateDate
        {
            get { return m_createDate; }
            private set { m_createDate = value; }
        }

        private bool m_isOneDrive;
        public bool IsOneDrive
        {
            get { return m_isOneDrive; }
            set { m_isOneDrive = value; }
        }
        /// <summary>
        /// An entry counts as OneDrive-offline only when all five flags are set together, since the
        /// masked attributes must equal the whole mask.
        /// </summary>
        public static FileAttributes OneDriveOfflineAttrib = FileAttributes.Hidden | FileAttributes.System
            | FileAttributes.Archive | FileAttributes.SparseFile | FileAttributes.ReparsePoint;

        /// <summary>
        /// Several enum values can share one path, so the first value enumerated keeps it; folders
        /// with no path on this machine return an empty string and are skipped.
        /// </summary>
        static ListerEntry()
        {
            foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)))
            {
                string folderPath = Environment.GetFolderPath(folder);
                if (!string.IsNullOrEmpty(folderPath) && !s_specialFolders.ContainsKey(folderPath))
                    s_specialFolders.Add(folderPath, folder);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ListerEntry"/> class
        /// </summary>
        /// <param name="path">The path of the entry</param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults")]
        public ListerEntry(string path)
        {
            path = PathHelper.NormalizePath(path);
            // An empty path after normalising yields a virtual root whose FullName and Name stay
            // null.
            if (!string.IsNullOrEmpty(path))
            {
                // read file/directory info
                var info = new FileInfo(path);
                CreateDate = info.CreationTime;
                m_FileAttributes = info.Attributes;
                // Length and the OneDrive flag are read only for files, because FileInfo.Length
                // throws for a directory path.
                if (!m_FileAttributes.HasFlag(FileAttributes.Directory))
                {
                    Length = info.Length;
                    IsOneDrive = (m_FileAttributes & OneDriveOfflineAttrib) == OneDriveOfflineAttrib;
                }
                m_FullName = path;
                // FileInfo.Name is empty for a drive root, so "C:\" gets "C:\" as its name.
                m_Name = string.IsNullOrEmpty(info.Name) ? this.m_FullName : info.Name;
                Environment.SpecialFolder specialFolder;
                // The lookup is an exact, case-sensitive match against the normalised path; a hit
                // takes the localized special-folder name and marks the entry special.
                if (s_specialFolders.TryGetValue(path, out specialFolder))
                {
                    m_DisplayName = LocalizedNameHelper.GetDisplayName(specialFolder);
                    IsSpecialFolder = true;
                }
                else
                {
                    m_DisplayName = LocalizedNameHelper.GetDisplayName(path) ?? this.m_Name;
                }
            }
            else
            {
                // virtual roots have an empty path
                this.m_DisplayName = "";
            }
        }

        private bool _isSpecialFolder;

        public bool IsSpecialFolder
        {
            get { return _isSpecialFolder; }
            set { SetAndRaisePropertyChanged(ref _isSpecialFolder, value); }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ListerEntry"/> class
        /// </summary>
        /// <param name="folder">the special folder type</param>
        public ListerEntry(Environment.SpecialFolder folder)
        {
            // get special folder info
            if (folder == Environment.SpecialFolder.MyComputer)
            {
                // My Computer has no file-system path, so only a display name is set and FullName
                // stays null.
                m_DisplayName = LocalizedNameHelper.GetDisplayName(folder);
            }
            else
            {
                var specialPath = PathHelper.NormalizePath(Environment.GetFolderPath(folder));
                if (!string.IsNullOrEmpty(specialPath))
                {
                    // common case, when special folder has a filesystem path
                    var info = new FileInfo(specialPath);
                    CreateDate = info.CreationTime;
                    m_FileAttributes = info.Attributes;
                    if (!m_FileAttributes.HasFlag(FileAttributes.Directory))
                    {
                        Length = info.Length;
                        IsOneDrive = (m_FileAttributes & OneDriveOfflineAttrib) == OneDriveOfflineAttrib;
                    }
                    m_FullName = specialPath;
                    m_Name = info.Name;
                    m_DisplayName = LocalizedNameHelper.GetDisplayName(folder) ?? this.m_Name;
                }
                else
                {
                    // no filesystem path (my computer, network)
                    m_DisplayName = LocalizedNameHelper.GetDisplayName(folder);
                }
            }
            // Every entry built from a special folder is flagged, whether or not it had a path.
            IsSpecialFolder = true;
        }

        /// <summary>
        /// Gets file system path
        /// </summary>
        public string FullName
        {
            get { return m_FullName; }
            private set { SetAndRaisePropertyChanged(ref m_FullName, value); }
        }

        /// <summary>
        /// Gets file system path
        /// </summary>
        public string FullNameLower
        {
            // Needs a path: entries whose FullName is null, such as virtual roots, cannot use it.
            get { return FullName.ToLower(); }
        }
        /// <summary>
        /// Gets file
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            private set { SetAndRaisePropertyChanged(ref m_Name, value); }
        }

        /// <summary>
        /// Gets the display name
        /// </summary>
        public string DisplayName
        {
            get { return m_DisplayName; }
            internal set { SetAndRaisePropertyChanged(ref m_DisplayName, value); }
        }

        /// <summary>
        /// Gets whether the item is a direcory
        /// </summary>
        public virtual bool IsDirectory
        {
            get { return false; }
        }

        private FileAttributes m_FileAttributes;

        /// <summary>
        /// Gets file attributes
        /// </summary>
        public FileAttributes Attributes
        {
            get { return m_FileAttributes; }
        }

        /// <summary>
        /// Gets whether he item is hidden
        /// </summary>
        public bool IsHidden
        {
            get { return (m_FileAttributes & FileAttributes.Hidden) != 0; }
        }

        /// <summary>
        /// Gets whether the item is a system item
        /// </summary>
        public bool IsSystem
        {
            get { return (m_FileAttributes & FileAttributes.System) != 0; }
        }

        private object m_Icon;
        public object Icon
        {
            get { return m_Icon; }
            set { SetAndRaisePropertyChanged(ref m_Icon, value); }
        }

        public static ImageLength ThumbnailResizeLength { get; set; } = new ImageLength(ImageLengthType.LongEdge, 160, true);
        public static ImageLength ThumbnailRegenerateResizeLength { get; set; } = new ImageLength(ImageLengthType.LongEdge, 160, true);
        protected ImageSource _thumbnail;
        /// <summary>
        /// Gets item thumbnail image
        /// </summary>
        public object Thumbnail
        {
            get
            {
                // A thumbnail is shown only once a load at the current rank has finished; until
                // then the placeholder is returned, which also covers a load that came back null.
                if (_thumbnail == null || this.thumbnailRank < thumbnailDelayRank)
                {
                    // launch async loading thumbnail
                    if (!string.IsNullOrEmpty(FullName) && File.Exists(FullName))
                    {
                        // Not awaited, so the getter returns at once; repeated reads during a load
                        // are stopped by the guard at the top of LoadThumbnailAsync.
                        LoadThumbnailAsync(s_currentCancellationTokenSource.Token, thumbnailDelayRank);
                    }
                    return defaultThumbnail;
                }
                else
                {
                    return _thumbnail;
                }
            }
        }

        protected static BitmapSource defaultThumbnail = new BitmapImage(UriHelper.MakePackUri(@"Resources/image_placeholder.png", Assembly.GetExecutingAssembly()));
        protected static BitmapSource notAvailableThumbnail = new BitmapImage(UriHelper.MakePackUri(@"Resources/image_placeholder.png", Assembly.GetExecutingAssembly()));
        /// <summary>
        /// The rank a finished thumbnail must reach to be shown; loads are started with this value
        /// as their version.
        /// </summary>
        private int thumbnailDelayRank = 1;
        /// <summary>
        /// Rank of the thumbnail now held, 0 until a load finishes or fails.
        /// </summary>
        private int thumbnailRank;
        /// <summary>
        /// Highest version already started; keeps a second load from starting while one runs or
        /// after one is done.
        /// </summary>
        private int thumbnailLoadingRank;
        public DateTime DateTaken
        {
            get
            {
                return m_dateTaken;
            }
            set
            {
                // DateMDYText on ListerPhoto is built from this value, so its binding is refreshed
                // too.
                if (SetAndRaisePropertyChanged(ref m_dateTaken, value))
                    RaisePropertyChanged("DateMDYText");
            }
        }

        /// <summary>
        /// Loads thumbnail asynchronously
        /// </summary>
        protected virtual async void LoadThumbnailAsync(CancellationToken token, int version)
        {
            // With version 1, the first call sets this to 1 and any later call with 1 returns
            // here, so each entry starts at most one load per version.
            if (thumbnailLoadingRank >= version)
                return;
            thumbnailLoadingRank = version;
            ThumbnailBitmap thumbnail = null;
            try
            {
                thumbnail = await ThumbnailService.GetThumbnailAsync(this.FullName, ThumbnailResizeLength, ThumbnailOptions.UseChicot | ThumbnailOptions.UseImplicitMetatagDate, token);
                if(thumbnail != null)
                {
                    DateTaken = thumbnail.DateTaken;
                }
                // The result is applied only if the version still matches the current rank, so a
                // load started for an older rank updates DateTaken but not the image.
                if (version == thumbnailDelayRank)
                {
                    thumbnailRank = thumbnailDelayRank;
                    _thumbnail = thumbnail;
                    RaisePropertyChanged(nameof(Thumbnail));
                }
            }
            catch (OperationCanceledException)
            {
                Debug.WriteLine($"[thumbnail] [operation canceled] {this.FullName}");
                // Resetting to 0 lets the next Thumbnail read start a new load, since the guard
                // then passes again.
                if (thumbnailLoadingRank == version)
                    thumbnailLoadingRank = 0;
            }
            catch (Exception)
            {
                // Any other failure sets the rank as if loading had succeeded, so the
                // not-available image is shown and no new load is started.
                thumbnailRank = thumbnailDelayRank;
                _thumbnail = notAvailableThumbnail;
                RaisePropertyChanged(nameof(Thumbnail));
            }
        }


    }
}
