/*
 * Subtracts one image from another pixel by pixel. After the base copy for source2 fills the
 * buffer, the same rectangle of source1 is read. Under IPP's in-place Sub rule, the buffer becomes
 * buffer minus source1 across four float channels.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class SubtractBitmap : ChainedBitmap
    {
        private BitmapSource _source1;

        public SubtractBitmap(BitmapSource source1, BitmapSource source2)
            : base(source2)
        {
            _source1 = source1;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            IppImage source1 = IppImage.Create(_source1, sourceRect);

            IPP.Sub_32f_C4IR(source1, source1.Stride, buffer, stride, source1.Bounds);

            source1.Dispose();
        }
    }
}
