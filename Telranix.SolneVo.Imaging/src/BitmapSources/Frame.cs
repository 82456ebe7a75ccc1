/*
 * Describes one frame asset and loads its images on demand. Create turns a single path into four
 * side paths, either by putting 1 to 4 in place of a "*" or by repeating the path. EnsureLoaded
 * later decodes those files from the Resources folder under the application directory into float
 * RGBA bitmaps. Thumbnail decodes the preview image once and keeps it per instance, falling back
 * to a shared embedded image when no preview is set. IsFavorite drives both Category and
 * DisplayCategory, which report a fixed string-table key while the frame is a favorite.
 * GetLevelFromImageSize counts how many halvings of a 2048-based scale fit an image's diagonal.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Newtonsoft.Json;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Bindable through PropertyChanged, but within this class only IsFavorite raises it; the other
    /// properties are plain auto-properties that notify nothing.
    /// </summary>
    public class Frame : INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Null until EnsureLoaded completes; then it holds one bitmap per non-null side path, in
        /// side order.
        /// </summary>
        private List<MemoryBitmap> _sideBitmaps;
        /// <summary>
        /// Either empty or holding the four entries added by Create; EnsureLoaded reads exactly the
        /// first four.
        /// </summary>
        private List<string> _sidePaths;
        /// <summary>
        /// Set only while an EnsureLoaded call runs, so a second load started before the first ends
        /// is turned away.
        /// </summary>
        private bool _bIsLoading;
        /// <summary>
        /// Per-instance cached preview; it stays null when Preview is null, so the shared fallback
        /// is returned on each call instead.
        /// </summary>
        private BitmapSource _thumbnail;
        private bool isFavorite;
        private int priority;
        private string displayCategory;
        #endregion

        #region Constructors
        public Frame()
        {
            _sidePaths = new List<string>();
        }
        #endregion

        #region Properties
        public string Name { get; set; }

        public bool Colorizable { get; set; }

        public Color DefaultColor { get; set; }

        public string Id { get; set; }

        public string Text { get; set; }

        public int OpaqueWidth { get; set; }

        public string Preview { get; set; }

        public string OriginalCategory { get; set; }

        public bool CanRotate { get; set; }

        public bool Clipped { get; set; }

        public bool IsFeatured { get; set; }

        public bool IsPlus { get; set; }

        public bool IsPro { get; set; }
        public bool IsPlusOrPro { get { return IsPro || IsPlus; } }
        #endregion

        #region Static methods

        /// <summary>
        /// Replace swaps every "*", so "a_*_*.png" becomes "a_1_1.png" for side 1. A null or empty
        /// path leaves SidePaths empty, and EnsureLoaded then has no entries to index.
        /// </summary>
        public static Frame Create(string id, string path, int opaqueWidth, string preview)
        {
            Frame frame = new Frame();
            frame.Id = id;
            if (!string.IsNullOrEmpty(path))
            {
                if (path.Contains("*"))
                {
                    for (int i = 1; i <= 4; i++)
                        frame._sidePaths.Add(path.Replace("*", i.ToString()));
                }
                else
                {
                    for (int i = 1; i <= 4; i++)
                    {
                        frame._sidePaths.Add(path);
                    }
                }
            }
            frame.OpaqueWidth = opaqueWidth;
            frame.Preview = preview;
            return frame;
        }
        #endregion

        #region SidePathes
        /// <summary>
        /// Returns the live list, not a copy, so changes made through it are what EnsureLoaded
        /// reads.
        /// </summary>
        public List<string> SidePaths
        {
            get { return _sidePaths; }
        }
        #endregion

        #region SideBitmaps
        [JsonIgnore]
        public List<MemoryBitmap> SideBitmaps
        {
            get
            {
                return _sideBitmaps;
            }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
#endregion

        #region Thumbnail
        /// <summary>
        /// Fallback shared by every frame without a Preview; it is decoded once from the assembly's
        /// embedded no-frame image and frozen so it is read-only and usable from any thread.
        /// </summary>
        static BitmapSource thumbnail;

        [JsonIgnore]
        public BitmapSource Thumbnail
        {
            get
            {
                if (_thumbnail == null)
                {
                    if (Preview == null)
                    {
                        if (thumbnail == null)
                        {
                            thumbnail = new CachedBitmap((BitmapSource)BitmapDecoder.Create(UriHelper.MakePackUri("Images/no-frame.jpg", typeof(Frame).Assembly)
                                            , BitmapCreateOptions.None, BitmapCacheOption.Default).Frames[0], BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                            thumbnail.Freeze();
                        }
                        return thumbnail;
                    }

                    string path = Path.Combine(DirectoryHelper.AppDirectory, "Resources");
                    path = Path.Combine(path, Preview);

                    // The preview path is taken relative to the Resources folder under the
                    // application directory.
                    _thumbnail = ThumbnailHelper.LoadThumbnail(path, 150, BitmapCreateOptions.PreservePixelFormat, false);

                    // A failed load is replaced by a 1x1 placeholder, so _thumbnail is no longer
                    // null and later calls do not try the load again.
                    if (_thumbnail == null)
                    {
                        _thumbnail = new WriteableBitmap(1, 1, 96, 96, PixelFormats.Pbgra32, null);
                    }
                    _thumbnail.Freeze();
                }

                return _thumbnail;
            }
        }
        #endregion

        #region IsFavorite
        public bool IsFavorite
        {
            get => isFavorite;
            set
            {
                // Category depends on this flag, so its notification is raised as well; nothing is
                // raised when the value does not change.
                if (isFavorite != value)
                {
                    isFavorite = value;
                    RaisePropertyChanged("IsFavorite");
                    RaisePropertyChanged("Category");
                }
            }
        }
        #endregion

        #region Priority and HIerarchicalIndex
        /// <summary>
        /// 1 when the frame has a non-empty original category, 0 otherwise.
        /// </summary>
        public int HierarchicalIndex
        {
            get
            {
                if (!string.IsNullOrEmpty(this.OriginalCategory))
                    return 1;
                return 0;
            }
        }

        public int Priority
        {
            get => priority;
            set => priority = value;
        }
        #endregion

        #region Category

        /// <summary>
        /// While the frame is a favorite, this returns the string-table key instead of its own
        /// category, so every favorite shares one Category value.
        /// </summary>
        public string Category
        {
            get
            {
                if (!IsFavorite)
                    return OriginalCategory;
                return "StringTable.Lister_Favorites";
            }
        }
        #endregion

        #region DisplayCategory

        /// <summary>
        /// Applies the same favorite override as Category; the setter stores the non-favorite
        /// value, which comes back once IsFavorite is cleared.
        /// </summary>
        public string DisplayCategory
        {
            get
            {
                if (!IsFavorite)
                    return displayCategory;
                return "StringTable.Lister_Favorites";
            }
            set => displayCategory = value;
        }
        #endregion

        #region EnsureLoaded

        /// <summary>
        /// Does nothing once bitmaps exist. Each file is decoded, converted to 128-bit float RGBA
        /// and wrapped. The list is published only after the loop ends, so a file that fails to
        /// open or decode leaves SideBitmaps null, and the finally block clears the flag so a later
        /// call can try again.
        /// </summary>
        public void EnsureLoaded()
        {
            if (_sideBitmaps == null)
            {
                // A call that arrives while a load is under way shows a message box and returns
                // without loading.
                if (!_bIsLoading)
                {
                    _bIsLoading = true;
                    try
                    {
                        List<MemoryBitmap> sideBitmaps = new List<MemoryBitmap>(4);
                        string path = Path.Combine(DirectoryHelper.AppDirectory, "Resources");
                        for (int i = 0; i < 4; i++)
                        {
                            if (_sidePaths[i] != null)
                            {
                                using (FileStream stream = File.OpenRead(Path.Combine(path, _sidePaths[i])))
                                {
                                    MemoryBitmap bitmap = new MemoryBitmap(new FormatConvertedBitmap((BitmapSource)BitmapDecoder.Create(stream, BitmapCreateOptions.PreservePixelFormat,
                                        BitmapCacheOption.None).Frames[0], PixelFormats.Rgba128Float, null, 0), 16);
                                    sideBitmaps.Add(bitmap);
                                }
                            }
                        }
                        _sideBitmaps = sideBitmaps;
                    }
                    finally
                    {
                        _bIsLoading = false;
                    }
                }
                else
                    MessageBox.Show("Is already loading");
            }
        }
        #endregion

        #region GetLevelFromImageSize
        /// <summary>
        /// Example: width 300, height 400, outside false gives a diagonal of 500, and 500 / 2048 =
        /// 0.244. Doubling gives 0.488 and then 0.977, both below 1, so the level is 2. Any
        /// frameZoom of 0.5 or more gives 0. With outside set, the opaque width is first added on
        /// both sides of each dimension.
        /// </summary>
        public int GetLevelFromImageSize(int width, int height, bool outside)
        {
            double op = outside ? OpaqueWidth : 0;

            double zoomW = width + op * 2;
            double zoomH = height + op * 2;
            double frameZoom = Math.Sqrt(zoomW * zoomW + zoomH * zoomH) / 2048;
            int level = 0;
            for (double l = frameZoom; l * 2 < 1; l *= 2)
                level++;
            return level;
        }
        #endregion
    }
}
