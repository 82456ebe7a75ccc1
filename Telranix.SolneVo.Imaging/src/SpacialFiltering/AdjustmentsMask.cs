using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The mask of an adjustment: Source is the mask bitmap; Buffer and BufferStride give its pixels
    /// as Gray8, one byte per pixel (0 leaves a pixel untouched, 255 applies the full effect). The
    /// pixels are read once, on first use.
    /// </summary>
    public class AdjustmentsMask : ChainedBitmap
    {
        private IppMemoryBitmap _pixels;

        protected AdjustmentsMask()
        {
        }

        public AdjustmentsMask(BitmapSource mask)
            : base(mask)
        {
        }

        public IntPtr Buffer => Pixels.Buffer;

        public int BufferStride => Pixels.Stride;

        public override PixelFormat Format => PixelFormats.Gray8;

        private IppMemoryBitmap Pixels
        {
            get
            {
                ThrowIfDisposed();
                if (_pixels == null)
                {
                    _pixels = new IppMemoryBitmap(Source.Format == PixelFormats.Gray8 ? Source : new IppFormatConvertedBitmap(Source, PixelFormats.Gray8));
                }
                return _pixels;
            }
        }

        protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            Pixels.CopyPixels(sourceRect, buffer, bufferSize, stride);
        }

        protected override void DisposeManagedResources()
        {
            _pixels?.Dispose();
            _pixels = null;
            base.DisposeManagedResources();
        }
    }
}
