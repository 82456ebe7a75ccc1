using SolneVo.Controls;
using SolneVo.Core.MVVM;
using SolneVo.Dispatcher;
using SolneVo.Math;
using SolneVo.Threading;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace OneFix.ViewModels
{
    /// <summary>
    /// Base view model for a browser entry; all shown constructors leave the fields at their
    /// defaults, so names and attributes start null or zero.
    /// </summary>
    public class ListerEntry : NotificationObject, IListerEntry
    {
        #region Member variables

        private string _fullName;

        private string _name;

        private string _displayName;

        private FileAttributes _attributes;

        private ImageSource _icon;

        private static CancellationTokenSource s_LoadThumbnailsCTS;
        private static readonly object s_LoadThumbnailsLock;
        private static TaskScheduler s_LoadThumbnailsTaskScheduler;

        protected static Dictionary<string, Environment.SpecialFolder> s_specialFolders;

        //
        // Description
        //
        private bool _descriptionLoaded;

        private string _description;

        //
        // File flags (for IShellFolder)
        //
        private uint _fileFlags;

        //
        // Thumbnail for files
        //
        private object _thumbnail;

        //
        // External tags
        //
        private object _tag;

        private static BitmapSource s_defaultThumbnailImage;


        #endregion
        #region Member properties

        //
        // Is this a special folder?
        //
        public bool IsSpecialFolder { get; set; } = true;

        //
        // Return the full path for this folder (can be a virtual path).
        //
        public string FullName => _fullName;

        //
        // Return the name for this folder, relative to its parent folder.
        //
        public string Name => _name;

        //
        // Return the name for this folder, relative to the desktop.
        //
        public string DisplayName => _displayName;

        public virtual bool IsDirectory => (_attributes & FileAttributes.Directory) != 0;

        public FileAttributes Attributes => _attributes;

        //
        // Is this a hidden?
        //
        public bool IsHidden => (_attributes & FileAttributes.Hidden) != 0;

        //
        // Is this a system entry?
        //
        public bool IsSystem => (_attributes & FileAttributes.System) != 0;

        //
        // Get the description (lazy).
        //
        public string Description
        {
            get { return _description; }
            private set { _description = value; }
        }

        //
        // Return file flags (for IShellFolder)
        //
        public uint Flags
        {
            get { return _fileFlags; }
            set { _fileFlags = value; }
        }
        
        public object Icon
        {
            get => _icon;
            set => _icon = (ImageSource)value;
        }

        /// <summary>
        /// Swaps in the shared placeholder when the entry has no icon and only continues when the entry
        /// already held the placeholder, so an entry that already has a real icon keeps it.
        /// </summary>
        public async void LoadThumbnailAsync(CancellationToken cancellationToken)
        {
            ImageSource icon;

            // The lock makes reading the old icon, setting the placeholder and capturing the
            // shared token one step across concurrent callers.
            lock (s_LoadThumbnailsLock)
            {
                icon = Icon as ImageSource;

                if (icon == null)
                    Icon = s_defaultThumbnailImage;

                if (s_LoadThumbnailsCTS == null)
                {
                    s_LoadThumbnailsCTS = new CancellationTokenSource();

                    s_LoadThumbnailsTaskScheduler = new OrderedTaskScheduler();
                }

                // The caller's token is replaced by the shared one, so all thumbnail loads are
                // cancelled together through the static source.
                cancellationToken = s_LoadThumbnailsCTS.Token;
            }

            // Reference comparison: any icon other than the shared placeholder instance means
            // loading is skipped.
            if (icon != s_defaultThumbnailImage)
                return;

            // The ordered scheduler runs loads one after another in the order they are queued, not
            // in parallel.
            SolneVo.Imaging.ThumbnailBitmap bitmap = await System.Threading.Tasks.Task.Factory.StartNew<SolneVo.Imaging.ThumbnailBitmap>(
                () => {
                    // A load still queued when cancellation arrives throws here instead of reading
                    // the file.
                    cancellationToken.ThrowIfCancellationRequested();

                    return SolneVo.OneFix.IO.Images.GetThumbbanilBitmap(FullName, 128, 128);
                },
                cancellationToken,
                TaskCreationOptions.None,
                s_LoadThumbnailsTaskScheduler
              );

            // After a cancelled load no dispatch is queued, so the placeholder stays as the icon.
            if (!cancellationToken.IsCancellationRequested)
            {
                // Try to retrieve Shell thumbnail or fall back to original icon.
                DispatchUtility.BeginInvokeAsynchronously(DispatchUtility.MAIN, new Action<ListerEntry, SolneVo.Imaging.ThumbnailBitmap>((this_, bitmap_) =>
                {
                    // Runs on the main dispatcher because the image source is assigned to a bound
                    // property; a null bitmap falls back to the icon captured before the swap.
                    this_.Icon = bitmap_?.GetBitmapSource() ?? icon;
                }), new object[] { this, bitmap });
            }
        }



        //
        // Return the thumbnail for the entry.
        //
        public object Thumbnail => _thumbnail;

        //
        // Return the tag for this folder.
        //
        public object Tag
        {
            get => _tag;
            set => _tag = value;
        }

        #endregion

        /// <summary>
        /// Builds the shared thumbnail state and maps each special folder path to its enum value
        /// once per process.
        /// </summary>
        static ListerEntry()
        {
            s_LoadThumbnailsCTS = new CancellationTokenSource();
            s_LoadThumbnailsLock = new object();
            s_LoadThumbnailsTaskScheduler = new OrderedTaskScheduler();
            s_specialFolders = new Dictionary<string, Environment.SpecialFolder>();
            s_defaultThumbnailImage = new BitmapImage(UriHelper.MakePackUri("Assets/image_placeholder.png", typeof(IListerEntry).Assembly));

            foreach (Environment.SpecialFolder folder in Enum.GetValues(typeof(Environment.SpecialFolder)))
            {
                string path = Environment.GetFolderPath(folder);

                // Folders not present on this machine return an empty path and are skipped.
                if (string.IsNullOrEmpty(path))
                    continue;

                // Several enum values can resolve to the same path; the first one enumerated wins.
                if (!s_specialFolders.ContainsKey(path))
                    s_specialFolders.Add(path, folder);
            }
        }

        public ListerEntry(string path)
        {
        }

        public ListerEntry(Environment.SpecialFolder folder)
        {
        }
    }
}
