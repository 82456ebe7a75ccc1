/*
 * Holds a mask as one byte per pixel in unmanaged memory from Marshal.AllocHGlobal, sized pixel
 * width times pixel height.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging
{
    public class BinaryMask : DisposableObject, IMask
    {
        private IntPtr _bits;

        public BinaryMask(int pixelWidth, int pixelHeight, bool initialState = true)
        {
            _bits = Marshal.AllocHGlobal(pixelWidth * pixelHeight);
            byte fill = initialState ? (byte)1 : (byte)0;
            // Writes the fill byte one call at a time; a 4 by 3 mask gets 12 bytes, each 1 when
            // initialState is true and 0 otherwise.
            for (int i = 0; i < pixelWidth * pixelHeight; i++)
                Marshal.WriteByte(_bits, i, fill);
        }

        public BinaryMask(BitmapSource bitmapSource, int threshold, bool maskLowerValues)
        {
            // Any format other than Gray8 or Gray16 throws before memory is allocated.
            if (bitmapSource.Format != PixelFormats.Gray8 &&
                bitmapSource.Format != PixelFormats.Gray16)
                throw new ArgumentOutOfRangeException("bitmapSource", "PixelFormat must be Gray8 or Gray16.");

            // Gray16 sources also get one byte per pixel here, not two.
            _bits = Marshal.AllocHGlobal(bitmapSource.PixelWidth * bitmapSource.PixelHeight);
        }

        public bool Invert()
        {
            return true;
        }
    }
}
