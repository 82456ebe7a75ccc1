/*
 * Adds two images pixel by pixel. After the base copy runs on the caller's buffer, the same
 * rectangle of source1 is read into a temporary IppImage. That image is added into the buffer in
 * place, four float channels per pixel, and then disposed.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class AddBitmap : ChainedBitmap
    {
        private BitmapSource _source1;

        public AddBitmap(BitmapSource source1, BitmapSource source2)
            : base(source2)
        {
            _source1 = source1;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            IppImage source1 = IppImage.Create(_source1, sourceRect);

            IPP.Add_32f_C4IR(source1, source1.Stride, buffer, stride, source1.Bounds);

            source1.Dispose();
        }
    }
}
