/*
 * Builds an export pipeline around one source bitmap. The constructor copies the source's size,
 * DPI and format as defaults, and the setters overwrite them. Export then wraps the source in
 * resizing, color-space or format conversion, and DPI casting, adding each stage only when a
 * setting differs from what the chain so far reports. The chain is finally copied into an
 * in-memory bitmap, and progress from that copy is re-raised through ProgressPercentageChanged
 * with this helper as sender.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Runtime.InteropServices.ComTypes;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Threading.Tasks;

namespace Telranix.SolneVo.Imaging
{
    public class ExportHelper
    {
        #region Data Members

        private BitmapSource m_source;

        private ColorContext m_srcColorContext;

        /// <summary>
        /// Destination color context; it starts equal to m_srcColorContext, so Export does no color
        /// conversion until SetDesinationColorContext supplies a different one.
        /// </summary>
        private ColorContext m_srcColorContextFinal;

        private PixelFormat m_format;

        private double m_dpiX;

        private double m_dpiY;

        private int m_pixelWidth;

        private int m_pixelHeight;

        private IppiInterpolationType m_interpolation;

        private double m_b;

        private double m_c;

        private int m_numLobes;

        private int m_tileWidth;

        private int m_tileHeight;

        private ParallelOptions m_options;

        #endregion

        #region Constructors

        public ExportHelper(BitmapSource source, ColorContext srcColorContext)
        {
            m_interpolation = IppiInterpolationType.ippNearest;
            m_b = 2d / 6d;
            m_c = 2d / 6d;
            m_numLobes = 2;
            m_tileWidth = Int32.MaxValue;
            m_tileHeight = Int32.MaxValue;

            m_source = source;
            m_srcColorContextFinal = m_srcColorContext = srcColorContext;
            // The target size starts at the source size, so Export adds no ResizedBitmap unless
            // SetSize changes it.
            m_pixelWidth = source.PixelWidth;
            m_pixelHeight = source.PixelHeight;
            m_dpiX = source.DpiX;
            m_dpiY = source.DpiY;
            m_format = source.Format;
            m_options = new ParallelOptions();
        }

        #endregion

        #region Methods

        public void SetDpi(double dpi)
        {
            SetDpi(dpi, dpi);
        }

        public void SetDpi(double dpiX, double dpiY)
        {
            m_dpiX = dpiX;
            m_dpiY = dpiY;
        }

        /// <summary>
        /// b, c and numLobes are only stored here; Export hands them to ResizedBitmap as ValueB,
        /// ValueC and NumLobes, and only when the target size differs from the source's.
        /// </summary>
        public void SetSize(int pixelWidth, int pixelHeight, IppiInterpolationType interpolation, double b = 0d, double c = (1d / 2d), int numLobes = 3)
        {
            m_pixelWidth = pixelWidth;
            m_pixelHeight = pixelHeight;
            m_interpolation = interpolation;
            m_b = b;
            m_c = c;
            m_numLobes = numLobes;
        }

        public void SetSize(ImageLength size, IppiInterpolationType interpolation, double b = 0d, double c = (1d / 2d), int numLobes = 3)
        {
            // ComputeSize writes the target width and height from the source dimensions through
            // the out fields.
            size.ComputeSize(m_source.PixelWidth, m_source.PixelHeight, out m_pixelWidth, out m_pixelHeight);
            m_interpolation = interpolation;
            m_b = b;
            m_c = c;
            m_numLobes = numLobes;
        }

        public void SetFormat(PixelFormat format)
        {
            m_format = format;
        }

        public void SetDesinationColorContext(ColorContext colorContext)
        {
            m_srcColorContextFinal = colorContext;
        }

        public void SetTiles(int tileWidth, int tileHeight)
        {
            m_tileWidth = tileWidth;
            m_tileHeight = tileHeight;
        }

        public void SetParallelOptions(ParallelOptions options)
        {
            m_options = options;
        }

        /// <summary>
        /// Tile size and parallel options come from the arguments. For example, a 4000x3000 source
        /// at 72 DPI with SetSize(2000, 1500, ...) and SetDpi(300) gets a ResizedBitmap and then a
        /// CastedBitmap, while an unchanged setup copies the source as it is.
        /// </summary>
        public BitmapSource Export(int tileWidth, int tileHeight, ParallelOptions options)
        {
            var bitmap = m_source;

            if (m_pixelWidth != bitmap.PixelWidth || m_pixelHeight != bitmap.PixelHeight)
            {
                var resizedBitmap = new ResizedBitmap(bitmap, m_pixelWidth, m_pixelHeight, m_interpolation)
                {
                    NumLobes = (uint)m_numLobes,
                    ValueB = m_b,
                    ValueC = m_c
                };
                resizedBitmap.Freeze();

                bitmap = resizedBitmap;
            }

            // A differing destination context takes priority: ColorSpaceConvertedBitmap converts
            // between the two ICC profiles and to m_format in one step, so the separate format
            // conversion runs only when there is no color conversion.
            if (m_srcColorContextFinal != null && m_srcColorContextFinal != m_srcColorContext)
            {
                bitmap = new ColorSpaceConvertedBitmap(bitmap, m_srcColorContext.AsICCProfile(), m_srcColorContextFinal.AsICCProfile(), m_format);
            }
            else if (m_format != bitmap.Format)
            {
                bitmap = new IppFormatConvertedBitmap(bitmap, m_format);
            }

            // Compared against the DPI the chain reports after resizing and conversion, and
            // changed by wrapping it in a CastedBitmap.
            if (m_dpiX != bitmap.DpiX || m_dpiY != bitmap.DpiY)
            {
                var castedBitmap = new CastedBitmap(bitmap);
                castedBitmap.SetDpiX(m_dpiX);
                castedBitmap.SetDpiY(m_dpiY);
                castedBitmap.Freeze();

                bitmap = castedBitmap;
            }

            // Copies the whole chain into memory at (0, 0); the progress handler stays attached
            // only for the duration of this write.
            var memoryBitmap = new IppMemoryBitmap(bitmap.PixelWidth, bitmap.PixelHeight, bitmap.Format, 0);
            memoryBitmap.WriteProgress += OnProgressPercentageChanged;

            memoryBitmap.WritePixelsProgress(bitmap, bitmap.Bounds(), 0, 0, tileWidth, tileHeight, options);

            memoryBitmap.WriteProgress -= OnProgressPercentageChanged;

            return memoryBitmap;
        }

        /// <summary>
        /// Wraps the memory bitmap's Progress value in a new ProgressEventArgs. Reading the event
        /// into a local before the null test means a handler removed on another thread in between
        /// cannot cause a null call.
        /// </summary>
        private void OnProgressPercentageChanged(object sender, WriteProgressEventArgs e)
        {
            var progressPercentageChanged = ProgressPercentageChanged;
            if (progressPercentageChanged != null)
            {
                progressPercentageChanged(this, new ProgressEventArgs("test", e.Progress));
            }
        }

        private void OnProgressPercentageChanged(ExportedBitmap sender, ProgressEventArgs e)
        {
            var progressPercentageChanged = ProgressPercentageChanged;
            if (progressPercentageChanged != null)
            {
                progressPercentageChanged(this, e);
            }
        }

        #endregion

        #region Events

        public event TypedEventHandler<ExportHelper, ProgressEventArgs> ProgressPercentageChanged;

        #endregion
    }
}
