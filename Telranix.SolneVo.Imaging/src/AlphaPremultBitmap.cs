/*
 * Presents a straight-alpha BGRA or RGBA source as its premultiplied counterpart. The constructor
 * picks the premultiplied format that Format reports. CopyPixelsCore then premultiplies the copied
 * pixels only when the source was not already premultiplied, so premultiplied sources pass through
 * unchanged.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class AlphaPremultBitmap : ChainedBitmap
    {
        private PixelFormat _format;

        protected AlphaPremultBitmap()
        {
        }

        public AlphaPremultBitmap(BitmapSource source)
            : base(source)
        {
            // Only these four formats are accepted. The 8-bit ones map to Pbgra32 and the 16-bit
            // ones to Prgba64; any other format throws here, at construction.
            if ((source.Format == PixelFormats.Bgra32) || (source.Format == PixelFormats.Pbgra32))
            {
                _format = PixelFormats.Pbgra32;
            }
            else if ((source.Format == PixelFormats.Rgba64) || (source.Format == PixelFormats.Prgba64))
            {
                _format = PixelFormats.Prgba64;
            }
            else
            {
                throw new NotSupportedException("source.Format not supported.");
            }
        }

        public override PixelFormat Format
        {
            get { return _format; }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // The buffer starts at the rectangle's top-left corner, so the IPP call needs the same
            // size placed at the origin.
            Int32Rect bounds = sourceRect.OffsetTo(0, 0);

            if (Source.Format == PixelFormats.Bgra32)
            {
                IPP.AlphaPremul_8u_AC4IR(buffer, stride, bounds);
            }
            else if (Source.Format == PixelFormats.Rgba64)
            {
                IPP.AlphaPremul_16u_AC4IR(buffer, stride, bounds);
            }
        }
    }
}
