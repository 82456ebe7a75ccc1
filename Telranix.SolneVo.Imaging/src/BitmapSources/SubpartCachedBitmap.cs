/*
 * Caches one rectangular part of a bitmap, widened by an optional border, as an IppImage, while
 * still reporting the full pixel size and the format of the source. Pixel requests are served from
 * that cache alone, so callers must stay inside AvailableRect. DPI is fixed at 96 and there is no
 * palette.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class SubpartCachedBitmap : CustomBitmap
    {
        private IppImage _availableRectData;
        private readonly int _pixelWidth;
        private readonly int _pixelHeight;
        private readonly PixelFormat _pixelFormat;
        private readonly Int32Rect _availableRect;

        protected override void DisposeUnmanagedResources()
        {
            // Releases the native image before the base class cleans up; after nulling, a second
            // dispose finds null and skips it.
            _availableRectData?.Dispose();
            _availableRectData = null;

            base.DisposeUnmanagedResources();
        }

        // rect : the subpart area
        // border : the border to add to the rect
        // bitmap : the source bitmap
        public SubpartCachedBitmap(BitmapSource source, Int32Rect rect, int border = 0)
        {
            Int32Thickness borderThickness;
            // rect grows by border on each side through SafeInflate, which also receives the image
            // size, and only this grown area is copied into the cache.
            _availableRect = rect.SafeInflate(border, source.Size(), out borderThickness);

            _availableRectData = new IppImage(source, _availableRect); // src realsize included padding

            _pixelWidth = source.PixelWidth;
            _pixelHeight = source.PixelHeight;
            _pixelFormat = source.Format;
        }

        public override double DpiX => 96;

        public override double DpiY => 96;

        public override System.Windows.Media.PixelFormat Format => _pixelFormat;

        public override int PixelWidth => _pixelWidth;

        public override int PixelHeight => _pixelHeight;

        public override BitmapPalette? Palette => null;

        public Int32Rect AvailableRect => _availableRect;

        /// <summary>
        /// Copies from the cached data; the rect is in full-image coordinates and must lie inside
        /// AvailableRect.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
        {
            // The position is cleared because the indexer below supplies the start. The copy works
            // on single-channel byte rows, so the width becomes a byte count: 10 pixels of Bgra32
            // become 40.
            Int32Rect rect = sourceRect.OffsetTo(0, 0);
            rect.Width *= Format.BytesPerPixel();

            // The indexer shifts into cache coordinates: sourceRect X 120 with AvailableRect X 100
            // starts at column 20 of the cache.
            IPP.Copy_8u_C1R(_availableRectData[sourceRect.X - _availableRect.X, sourceRect.Y - _availableRect.Y], _availableRectData.Stride, buffer, stride, rect);
        }
    }
}
