/*
 * Thumbnail bitmaps on top of IppMemoryBitmap that remember the full image's pixel size, so scale
 * factors between thumbnail and original can be derived. One constructor allocates an empty buffer
 * of a given size and format. The other copies a whole existing BitmapSource, after first
 * converting palettized sources to a plain RGB format. Load returns null for a path that is not an
 * existing file and otherwise hands the path to ThumbnailService. Metadata stays null until
 * SetMetadata is called.
 */
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class ThumbnailBitmap : BitmapSources.IppMemoryBitmap
    {
        #region Constructor
        public ThumbnailBitmap(int width, int height, PixelFormat format, int originalPixelWidth, int originalPixelHeight, double dpiX = 96.0, double dpiY = 96.0)
            : base(width, height, format, 0)
        {
            // Sub-byte gray and indexed formats, CMYK and the packed 15/16/30-bit formats are
            // rejected before any property is set.
            if (format == PixelFormats.BlackWhite ||
                format == PixelFormats.Gray2 ||
                format == PixelFormats.Gray4 ||
                format == PixelFormats.Indexed1 ||
                format == PixelFormats.Indexed2 ||
                format == PixelFormats.Indexed4 ||
                format == PixelFormats.Cmyk32 ||
                format == PixelFormats.Bgr101010 ||
                format == PixelFormats.Bgr555 ||
                format == PixelFormats.Bgr565)
            {
                throw new NotSupportedException($"PixelFormat '{format}' is not supported!");
            }

            // Update properties
            OriginalPixelWidth = originalPixelWidth;
            OriginalPixelHeight = originalPixelHeight;
            // A zero DPI on one axis takes the other axis's value, so dpiX 0 and dpiY 150 give 150
            // on both; if both are zero, both stay zero.
            _dpiX = dpiX == 0.0 ? dpiY : dpiX;
            _dpiY = dpiY == 0.0 ? dpiX : dpiY;
        }

        /// <summary>
        /// A thumbnail holding a copy of an already reduced bitmap; the original size is kept for
        /// the scale.
        /// </summary>
        public ThumbnailBitmap(BitmapSource source, int originalPixelWidth, int originalPixelHeight, double dpiX = 96.0, double dpiY = 96.0)
            : base(CreateSafeBitmapSource(source), new System.Windows.Int32Rect(0, 0, source.PixelWidth, source.PixelHeight))
        {
            OriginalPixelWidth = originalPixelWidth;
            OriginalPixelHeight = originalPixelHeight;
            _dpiX = dpiX == 0.0 ? dpiY : dpiX;
            _dpiY = dpiY == 0.0 ? dpiX : dpiY;
        }
        #endregion

        #region Internal method
        private static BitmapSource CreateSafeBitmapSource(BitmapSource source)
        {
            // Palettized format can be simplified
            if (source.Format.IsPalettized())
            {
                BitmapSource baseSource = source;
                // A palette with alpha becomes Bgra32; any other palette, or a missing one,
                // becomes Bgr24. Pixel size is unchanged, so the caller's rectangle still covers
                // the whole image.
                source = new FormatConvertedBitmap(baseSource, (source.Palette?.HaveAlpha() ?? false) ? PixelFormats.Bgra32 : PixelFormats.Bgr24, null, 0.0);
            }
            return source;
        }

        /// <summary>
        /// Metadata returns whatever value was last stored here.
        /// </summary>
        internal void SetMetadata(ImageMetadata value)
        {
            _metadata = value;
        }
        #endregion

        #region Properties
        public string FileName { get; internal set; }
        public DateTime DateTaken { get; set; }
        public object Tag { get; set; }
        public int OriginalPixelWidth { get; internal set; }
        public int OriginalPixelHeight { get; internal set; }

        /// <summary>
        /// With a 160-pixel thumbnail of a 4000-pixel original, this gives 0.04. A zero original
        /// width makes the double division yield infinity or NaN rather than throw.
        /// </summary>
        public double ScaleX => (double)PixelWidth / OriginalPixelWidth;
        public double ScaleY => (double)PixelHeight / OriginalPixelHeight;
        /// <summary>
        /// Ratio of diagonals: a 160x120 thumbnail of a 4000x3000 original gives 200 / 5000 = 0.04.
        /// </summary>
        public double Scale => System.Math.Sqrt(PixelWidth * PixelWidth + PixelHeight * PixelHeight) /
                               System.Math.Sqrt(OriginalPixelWidth * OriginalPixelWidth + OriginalPixelHeight * OriginalPixelHeight);
        public override ImageMetadata Metadata => _metadata;

        /// <summary>
        /// The thumbnail itself, under the name the OneFix lister reads.
        /// </summary>
        public BitmapSource BitmapSource => this;
        #endregion

        #region OneFix
        /// <summary>
        /// Thumbnail-sized image of the file name in folder; null when that is not a file.
        /// </summary>
        public static ThumbnailBitmap Load(string folder, string name)
        {
            string path = System.IO.Path.Combine(folder, name);
            // Folders and missing paths both yield null.
            if (!System.IO.File.Exists(path))
                return null;
            return ThumbnailService.GetThumbnail(path, Telranix.SolneVo.Controls.ImageLength.Thumbnail);
        }

        /// <summary>
        /// Returns the same instance as the BitmapSource property.
        /// </summary>
        public BitmapSource GetBitmapSource()
        {
            return this;
        }
        #endregion

        #region Fields
        internal double _defaultDpi = 96.0;
        #endregion
    }
}
