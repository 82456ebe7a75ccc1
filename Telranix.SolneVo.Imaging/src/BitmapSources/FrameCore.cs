/*
 * Loads and caches the side images of one frame at sizes reduced by powers of two. The constructor
 * resolves each side path under the Resources folder and reads only the image headers, recording
 * the first side's width and the smallest and largest side heights. GetSideByIndex maps any index
 * onto the available sides and decodes that side at the width for the requested level. It converts
 * the result to premultiplied 128-bit float RGBA, through a color transform to ProPhoto RGB unless
 * IgnoreColorProfile is set. Results go into a weakly referenced cache shared by all instances and
 * keyed by id, side and level, so instances with the same id share entries and Clean drops them.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;
using System.Colorimetry;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class FrameCore
    {
        #region Cache
        /// <summary>
        /// Shared by every FrameCore and used as its own lock. Its values are WeakReference
        /// objects, so a cached bitmap survives only while something else holds it.
        /// </summary>
        private static Hashtable _bitmaps = new Hashtable();
        /// <summary>
        /// Entry cap checked in GetSideByIndex. That method is the only place that adds entries,
        /// and at the cap it either purges or throws, so the count never exceeds 300.
        /// </summary>
        private static int _cachelimit = 300;
        #endregion

        #region Properties
        /// <summary>
        /// One absolute path per side, null where the given path was empty; its length is
        /// SideCount.
        /// </summary>
        private string[] _pathes;
        #endregion

        #region Fields
        private readonly string _id;
        private int _level;
        private int _opaqueWidth;
        /// <summary>
        /// _shortEdge and _shortEdgeMax are the smallest and largest side heights, and _longEdge is
        /// the width of the first side read.
        /// </summary>
        private int _shortEdge;
        private int _shortEdgeMax;
        private int _longEdge;
        #endregion

        #region Static properties
        private static readonly object _loadLock = new object();
        #endregion

        #region Profils
        private static bool ignoreColorProfile = false;
        /// <summary>
        /// Static, so it switches the conversion for all frames. Cache keys do not include it, so
        /// bitmaps cached before a change keep the earlier conversion for as long as they stay
        /// alive.
        /// </summary>
        public static bool IgnoreColorProfile
        {
            get => ignoreColorProfile;
            set => ignoreColorProfile = value;
        }
        /// <summary>
        /// Built once from the sRGB color context's profile bytes and passed with ProPhotoRGB to
        /// ColorTransformedBitmap in GetSideByIndex.
        /// </summary>
        private static System.Colorimetry.ICCProfile sRGBProfile = new System.Colorimetry.ICCProfile(ColorContextExtensions.GetProfileBytes(ColorContextHelper.sRgbColorContext));
        #endregion

        #region Constructors
        /// <summary>
        /// Opens each listed file with DelayCreation only to read its pixel size, so construction
        /// does file I/O and throws if a listed file cannot be opened.
        /// </summary>
        private FrameCore(string id, string[] path, int opaqueWidth, int level)
        {
            _id = id;
            _pathes = new string[path.Length];
            for (int i = 0; i < _pathes.Length; i++)
            {
                if (!string.IsNullOrEmpty(path[i]))
                {
                    _pathes[i] = Path.Combine(Path.Combine(DirectoryHelper.AppDirectory, "Resources"), path[i]);
                    using (FileStream stream = new FileStream(GetPathByIndex(i), FileMode.Open, FileAccess.Read))
                    {
                        BitmapDecoder decoder = BitmapDecoder.Create(stream, BitmapCreateOptions.DelayCreation,
                            BitmapCacheOption.None);

                        // The first file found sets all three edges; later files only move the
                        // height bounds, so _longEdge always comes from the first. Example:
                        // heights 80, 120 and 100 give _shortEdge 80 and _shortEdgeMax 120.
                        if (_longEdge == 0)
                        {
                            _shortEdge = _shortEdgeMax = decoder.Frames[0].PixelHeight;
                            _longEdge = decoder.Frames[0].PixelWidth;
                        }
                        else
                        {
                            _shortEdge = Math.Min(decoder.Frames[0].PixelHeight, _shortEdge);
                            _shortEdgeMax = Math.Max(decoder.Frames[0].PixelHeight, _shortEdgeMax);
                        }
                    }
                }
            }
            _opaqueWidth = opaqueWidth;
            _level = level;
        }
        #endregion

        /// <summary>
        /// The level count is the ceiling of log2 of the larger level-0 dimension, so a first side
        /// 2048 wide gives 11 levels, 0 to 10. Results are only weakly cached, so they stay loaded
        /// only while something else holds them or until the garbage collector reclaims them.
        /// </summary>
        public void LoadAll(int maxLevel = 0)
        {
            Size minSize = GetMinSizeByLevel(0);
            int nbLevels = (int)Math.Ceiling(Math.Log(Math.Max(minSize.Width, minSize.Height), 2));
            for (int side = 0; side < 4; side++)
                for (int level = 0; level < nbLevels; level++)
                    GetSideByIndex(side, level);
        }

        /// <summary>
        /// Requests four side indices at one level; the indices wrap onto the sides that exist.
        /// </summary>
        public void LoadLevel(int level)
        {
            for (int side = 0; side < 4; side++)
                GetSideByIndex(side, level);
        }

        /// <summary>
        /// Width of the first side image at full size, or 0 when every given path was empty.
        /// </summary>
        public int LongEdge
        {
            get
            {
                return _longEdge;
            }
        }

        #region Static methods

        public static FrameCore Create(string id, string[] path, int opaqueWidth, int level)
        {
            return new FrameCore(id, path, opaqueWidth, level);
        }
        #endregion

        #region Properties
        /// <summary>
        /// Counts every path given, including empty ones.
        /// </summary>
        public int SideCount
        {
            get
            {
                return _pathes.Length;
            }
        }

        /// <summary>
        /// Wraps the index into 0..count-1 in both directions: with four sides, -1 gives 3 and 5
        /// gives 1; with one side, every index gives that side.
        /// </summary>
        public string GetPathByIndex(int index)
        {
            int count = SideCount;

            if (count == 1)
                return _pathes[0];

            while (index < 0)
                index += count;
            while (index >= count)
                index -= count;
            return _pathes[index];
        }

        /// <summary>
        /// Scales the first side's width and the smallest height by 0.5^level, then rounds each and
        /// clamps it to at least 1. Example: 2048 x 100 at level 3 gives 256 x 12, since
        /// Math.Round(12.5) rounds to the even 12.
        /// </summary>
        public Size GetMinSizeByLevel(int level)
        {
            double mul = Math.Pow(0.5, level);
            int width = (int)Math.Max(1, Math.Round(_longEdge * mul));
            int height = (int)Math.Max(1, Math.Round(_shortEdge * mul));
            return new Size(width, height);
        }

        /// <summary>
        /// Same as GetMinSizeByLevel, but uses the largest side height.
        /// </summary>
        public Size GetMaxSizeByLevel(int level)
        {
            double mul = Math.Pow(0.5, level);
            int width = (int)Math.Max(1, Math.Round(_longEdge * mul));
            int height = (int)Math.Max(1, Math.Round(_shortEdgeMax * mul));
            return new Size(width, height);
        }
        #endregion

        #region Cache methods

        /// <summary>
        /// Removes every entry whose key starts with this id and an underscore, alive or not. Keys
        /// are gathered first because a Hashtable cannot be changed while it is being enumerated.
        /// </summary>
        public void Clean()
        {
            lock (_bitmaps)
            {
                ArrayList list = new ArrayList();
                foreach (DictionaryEntry entry in _bitmaps)
                    if (((string)entry.Key).StartsWith(_id + "_"))
                        list.Add(entry.Key);
                foreach (object key in list)
                    _bitmaps.Remove(key);
            }
        }
        #endregion
        /// <summary>
        /// Returns the cached bitmap while its weak reference is alive; otherwise it decodes and
        /// caches a new one under the table lock. Callers must keep the result referenced, or it
        /// can be collected and decoded again.
        /// </summary>
        public MemoryBitmap GetSideByIndex(int index, int level)
        {
            int count = SideCount;

            if (count == 1)
                index = 0;

            while (index < 0)
                index += count;
            while (index >= count)
                index -= count;

            MemoryBitmap res = null;
            string key = string.Format("{0}_{1}_{2}", _id, index, level);
            int maxWidth = (int)GetMaxSizeByLevel(level).Width;

            lock (_bitmaps)
            {
                WeakReference r = _bitmaps[key] as WeakReference;
                if (r != null)
                    res = r.Target as MemoryBitmap;

                if (res == null)
                {
                    // Dead entries are purged only when the table is full; if none are dead, the
                    // call throws instead of going past the cap.
                    if (_bitmaps.Count == _cachelimit)
                    {
                        // cleanup unused bitmaps
                        ArrayList list = new ArrayList();
                        foreach (DictionaryEntry entry in _bitmaps)
                        {
                            WeakReference weakReference = entry.Value as WeakReference;
                            if (weakReference != null && weakReference.Target == null)
                                list.Add(entry.Key);

                        }
                        foreach (object key1 in list)
                            _bitmaps.Remove(key1);
                    }
                    if (_bitmaps.Count == _cachelimit)
                    {
                        throw new InvalidOperationException("Frame not loaded");
                    }
                    string path = GetPathByIndex(index);
                    // An empty path produces a 2048 x 1 MemoryBitmap made without reading any
                    // file, cached under the same key.
                    if (!string.IsNullOrEmpty(path))
                    {
                        BitmapImage bitmap = new BitmapImage();
                        bitmap.BeginInit();
                        bitmap.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                        bitmap.UriSource = new Uri(path, UriKind.Absolute);
                        // Decoding at the level's width lets the decoder downscale, and with only
                        // the width set, BitmapImage keeps the aspect ratio.
                        bitmap.DecodePixelWidth = maxWidth;
                        bitmap.EndInit();
                        if (!IgnoreColorProfile)
                        {
                            res = new MemoryBitmap(new ColorTransformedBitmap(bitmap, sRGBProfile, System.Windows.Media.ColorSpaces.ProPhotoRGB, PixelFormats.Prgba128Float),
                            new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), 16, new Int32Size(16, 2), new Int32Size(1, 1));
                        }
                        else
                        {
                            res = new MemoryBitmap(new BetterFormatConvertedBitmap(bitmap, PixelFormats.Prgba128Float),
                            new Int32Rect(0, 0, bitmap.PixelWidth, bitmap.PixelHeight), 16, new Int32Size(16, 2), new Int32Size(1, 1));
                        }
                        res.Freeze();
                    }
                    else
                        res = new MemoryBitmap(2048, 1, PixelFormats.Prgba128Float, 16, new Int32Size(16, 2), new Int32Size(1, 1));
                    // Replaces a dead entry for the same key or adds a new one, keeping the count
                    // within the cap checked above.
                    _bitmaps[key] = new WeakReference(res);
                }
            }

            return res;
        }

        /// <summary>
        /// Wraps the opaque width given to Create in an Int32Thickness.
        /// </summary>
        public Int32Thickness OpaqueWidth 
        { 
            get 
            { 
                return new Int32Thickness(_opaqueWidth); 
            } 
        }
    }
}
