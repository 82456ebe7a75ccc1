/*
 * Resizes the source to newSize through ResizedBitmap, supersampling by default. After each base
 * copy it writes the bitmap size and the requested rectangle to the console.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class PyramidLayerDownBitmap : ResizedBitmap
    {
        public PyramidLayerDownBitmap(BitmapSource source, Int32Size newSize, IppiInterpolationType interpolation = IppiInterpolationType.ippSuper)
            : base(source, newSize, interpolation)
        {
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
            Console.WriteLine($"PyramidLayerDown({PixelWidth}x{PixelHeight} => {sourceRect})");
        }
    }
}
