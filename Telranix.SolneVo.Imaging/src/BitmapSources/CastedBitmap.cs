/*
 * Copies the source's bytes unchanged while reporting its own format, DPI, palette and metadata,
 * so the same pixels can be presented under different descriptors. The first constructor takes
 * every descriptor from the source, and the second substitutes a pixel format and palette. The
 * setters change the reported values after construction, and CopyCore carries them over to clones.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class CastedBitmap : ChainedBitmap
    {
        protected CastedBitmap()
        {
        }

        public CastedBitmap(BitmapSource source) : base(source)
        {
            m_DpiX = source.DpiX;
            m_DpiY = source.DpiY;
            m_Format = source.Format;
            m_Palette = source.Palette;
            m_Metadata = source.Metadata;
        }

        /// <summary>
        /// Overrides format and palette, with the palette null unless one is given, while DPI and
        /// metadata still come from the source.
        /// </summary>
        public CastedBitmap(BitmapSource source, PixelFormat pixelFormat, BitmapPalette palette = null)
            : base(source)
        {
            m_DpiX = source.DpiX;
            m_DpiY = source.DpiY;
            m_Format = pixelFormat;
            m_Palette = palette;
            m_Metadata = source.Metadata;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
        {
            // Bytes are copied from the source with no conversion, so a different format only
            // changes how callers read the same bytes.
            Source.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        public override PixelFormat Format => m_Format;

        public override double DpiX => m_DpiX;
        public override double DpiY => m_DpiY;

        public override ImageMetadata Metadata => m_Metadata;

        public override BitmapPalette Palette => m_Palette;

        public void SetDpi(double dpi)
        {
            m_DpiX = dpi;
            m_DpiY = dpi;
        }

        public void SetDpi(double dpiX, double dpiY)
        {
            m_DpiX = dpiX;
            m_DpiY = dpiY;
        }

        public void SetDpiX(double dpiX)
        {
            m_DpiX = dpiX;
        }

        public void SetDpiY(double dpiY)
        {
            m_DpiY = dpiY;
        }

        public void SetMetadata(BitmapMetadata metadata)
        {
            m_Metadata = metadata;
        }

        public void SetFormat(PixelFormat format)
        {
            m_Format = format;
        }

        public void SetPalette(BitmapPalette palette)
        {
            m_Palette = palette;
        }

        public new CastedBitmap Clone()
        {
            return (CastedBitmap)base.Clone();
        }

        public new CastedBitmap CloneCurrentValue()
        {
            return (CastedBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// The base copy runs first; the cast throws InvalidCastException if sourceBitmap is not a
        /// CastedBitmap.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            CastedBitmap castedBitmap = (CastedBitmap)sourceBitmap;
            m_DpiX = castedBitmap.m_DpiX;
            m_DpiY = castedBitmap.m_DpiY;
            m_Format = castedBitmap.m_Format;
            m_Palette = castedBitmap.m_Palette;
            m_Metadata = castedBitmap.m_Metadata;
        }

        /// <summary>
        /// These fields are returned by the property overrides above in place of the source's own
        /// values.
        /// </summary>
        private double m_DpiX;
        private double m_DpiY;
        private PixelFormat m_Format;
        private BitmapPalette m_Palette;
        private ImageMetadata m_Metadata;
    }
}
