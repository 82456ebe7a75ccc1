/*
 * Draws a watermark over a source image: the constructor tiles the watermark up to this size when
 * it is smaller and matches the source's pixel format, and each copy blends it over the source
 * pixels.
 */
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class WatermarkedBitmap : ChainedBitmap
    {
        private BitmapSource watermark;
        protected WatermarkedBitmap()
        {

        }

        public WatermarkedBitmap(BitmapSource source, BitmapSource watermark) :base (source)
        {
            this.watermark = watermark;
            // RepeatedBitmap tiles the watermark when either side is shorter, so every rectangle
            // of the source has watermark pixels under it.
            if (this.watermark.PixelWidth < this.PixelWidth || this.watermark.PixelHeight < this.PixelHeight)
                this.watermark = new RepeatedBitmap(this.watermark, this.PixelWidth, this.PixelHeight);

            if (this.watermark.Format != this.Source.Format)
            {
                var converted = new FormatConvertedBitmap();
                converted.BeginInit();
                converted.Source = this.watermark;
                converted.DestinationFormat = source.Format;
                converted.EndInit();
                this.watermark = converted;
            }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            this.Source.CopyPixels(sourceRect, buffer, bufferSize, stride);

            // The buffer starts at sourceRect's corner, so the destination region is that
            // rectangle moved to (0,0), while the watermark is read at sourceRect's own position;
            // both branches blend alpha-over on 8-bit four-channel data.
            var src2Roi = sourceRect.OffsetTo(0, 0);

            if (this.watermark is WriteableBitmap writeable)
            {
                IPP.AlphaComp_8u_AC4IR(writeable.BackBufferAt(sourceRect.X, sourceRect.Y), writeable.BackBufferStride, buffer, bufferSize, src2Roi, IppiAlphaType.ippAlphaOver);
                return;
            }
            else
            {
                var image = new IppImage(this.watermark, sourceRect);
                IPP.AlphaComp_8u_AC4IR(image, image.Stride, buffer, bufferSize, src2Roi, IppiAlphaType.ippAlphaOver);
                image.Dispose();
            }
        }
    }
}
