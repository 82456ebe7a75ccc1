/*
 * Passes a source and kernel on to FilterSeparableBitmap. After each base copy it writes the
 * bitmap size and the requested rectangle to the console.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class PyramidLayerUpBitmap : FilterSeparableBitmap
    {
        public PyramidLayerUpBitmap(BitmapSource source, float[] kernel)
            : base(source, kernel)
        {
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            Console.WriteLine($"PyramidLayerUp({PixelWidth}x{PixelHeight} => {sourceRect})");
        }
    }
}
