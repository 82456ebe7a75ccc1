/*
 * Converts between WPF BitmapSource images and the pixel arrays the imaging code uses:
 * two-dimensional arrays indexed [x, y], flat row-major buffers and boolean masks. The
 * array-to-bitmap methods pack each pixel into a row-major buffer at 96 DPI. The bitmap-to-array
 * methods first convert the source with FormatConvertedBitmap when its format is not the one they
 * read, then copy the pixels out with CopyPixels and unpack them. In packed 32-bit values blue is
 * the low byte, then green, red, and alpha or padding, matching Bgra32 and Bgr32 in little-endian
 * memory.
 */
using Telranix.SolneVo.Imaging.Utils;
using System.Windows.Media.Imaging;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.Extensions
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// Alpha is forced to 0xff, so the result is fully opaque. For R=0x12, G=0x34, B=0x56 the
        /// packed value is 0xFF123456. The stride is width * 4 bytes, four bytes per pixel.
        /// </summary>
        public static BitmapSource ToBitmap(this Rgb8[,] array)
        {
            var width = array.GetLength(0);
            var height = array.GetLength(1);
            var pixels = new uint[width * height];

            for (var y = (height - 1); y > -1; y--)
            {
                for (var x = (width - 1); x > -1; x--)
                {
                    var rgb = array[x, y];

                    pixels[y * width + x] = 0xff000000 + rgb.B + ((uint)rgb.G << 8) + ((uint)rgb.R << 16);
                }
            }

            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4);
        }

        /// <summary>
        /// Each true becomes white (255) and each false becomes black (0) in an 8-bit gray image
        /// whose stride is width, one byte per pixel.
        /// </summary>
        public static BitmapSource ToBitmap(this bool[,] array)
        {
            var width = array.GetLength(0);
            var height = array.GetLength(1);
            var pixels = new byte[width * height];

            for (var y = (height - 1); y > -1; y--)
            {
                for (var x = (width - 1); x > -1; x--)
                {
                    pixels[y * width + x] = array[x, y] ? (byte)0xff : (byte)0x00;
                }
            }

            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Gray8, null, pixels, width);
        }

        /// <summary>
        /// Packs pixels the same way as the Rgb8 overload, but alpha comes from the pixel instead
        /// of being set to opaque.
        /// </summary>
        public static BitmapSource ToBitmap(this Bgra8[,] array)
        {
            var width = array.GetLength(0);
            var height = array.GetLength(1);
            var pixels = new uint[width * height];

            for (var y = (height - 1); y > -1; y--)
            {
                for (var x = (width - 1); x > -1; x--)
                {
                    var rgb = array[x, y];

                    pixels[y * width + x] = rgb.B + ((uint)rgb.G << 8) + ((uint)rgb.R << 16) + ((uint)rgb.A << 24);
                }
            }

            return BitmapSource.Create(width, height, 96, 96, PixelFormats.Bgra32, null, pixels, width * 4);
        }

        /// <summary>
        /// Pixels are copied with a stride of width bytes, so Source must be an 8-bits-per-pixel
        /// BitmapSource. Any nonzero byte marks the pixel as set.
        /// </summary>
        public static bool[,] ToMask(this AdjustmentsMask bitmapSource)
        {
            var width = bitmapSource.PixelWidth;
            var height = bitmapSource.PixelHeight;
            var pixels = new byte[width * height];
            ((BitmapSource)bitmapSource.Source).CopyPixels(pixels, width, 0);
            var mask = new bool[width, height];

            for (var y = (height - 1); y > -1; y--)
            {
                for (var x = (width - 1); x > -1; x--)
                {
                    mask[x, y] = (pixels[y * width + x] != 0);
                }
            }

            return mask;
        }

        public static bool[,] ToMask(this BitmapSource bitmapSource)
        {
            var width = bitmapSource.PixelWidth;
            var height = bitmapSource.PixelHeight;
            var mask = new bool[width, height];

            // A Gray8 WriteableBitmap is read straight from its back buffer one row at a time, so
            // row padding in the buffer does not matter. Any other format goes through a Bgr32
            // conversion.
            if (bitmapSource is WriteableBitmap writeableBitmap && writeableBitmap.Format == PixelFormats.Gray8)
            {
                unsafe
                {
                    for (var y = 0; y < height; y++)
                    {
                        var rowPointer = (byte*)writeableBitmap.BackBufferAt(0, y);

                        for (var x = 0; x < width; x++)
                        {
                            mask[x, y] = *rowPointer++ != 0;
                        }
                    }
                }
            }
            else
            {
                var pixels = new int[width * height];

                bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgr32, null, 0);
                bitmapSource.CopyPixels(pixels, width * 4, 0);

                for (var y = (height - 1); y > -1; y--)
                {
                    for (var x = (width - 1); x > -1; x--)
                    {
                        // Only the low byte, the blue channel, is tested. A pure red pixel
                        // 0x00FF0000 gives 0 and so false, while any pixel with nonzero blue gives
                        // true.
                        mask[x, y] = ((pixels[y * width + x] & 0xff) != 0);
                    }
                }
            }

            return mask;
        }

        public static Rgb8[,] ToRgb8Array(this BitmapSource bitmapSource)
        {
            // Converting to Bgr32 gives four bytes per pixel, including a padding byte, so the int
            // buffer and the width * 4 stride line up one pixel per element. Any alpha in the
            // source is dropped.
            bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Bgr32, null, 0);

            var width = bitmapSource.PixelWidth;
            var height = bitmapSource.PixelHeight;
            var pixels = new int[width * height];

            bitmapSource.CopyPixels(pixels, width * 4, 0);

            var rgbPixels = new Rgb8[width, height];

            for (var y = (height - 1); y > -1; y--)
            {
                for (var x = (width - 1); x > -1; x--)
                {
                    var c = pixels[y * width + x];
                    var rgb = new Rgb8
                    {
                        B = (byte)(c & 0xff),
                        G = (byte)((c >> 8) & 0xff),
                        R = (byte)((c >> 16) & 0xff),
                    };

                    rgbPixels[x, y] = rgb;
                }
            }

            return rgbPixels;
        }

        public static uint[] ToMask1D(this BitmapSource bitmapSource, out int width, out int height)
        {
            // Values are copied as gray levels from 0 to 255, not reduced to 0 or 1.
            bitmapSource = new FormatConvertedBitmap(bitmapSource, PixelFormats.Gray8, null, 0);

            width = bitmapSource.PixelWidth;
            height = bitmapSource.PixelHeight;

            // For Gray8 the pixel count equals the byte count.
            var pixelCount = width * height;
            var pixels = new byte[pixelCount];
            var mask = new uint[pixelCount];

            bitmapSource.CopyPixels(pixels, width, 0);

            for (var i = 0; i < pixelCount; i++)
            {
                mask[i] = pixels[i];
            }

            return mask;
        }

        public static uint[] ToBgra8Array1D(this BitmapSource source, out int width, out int height)
        {
            var finalBitmap = source;
            // The conversion is skipped when the source is already Bgra32, and the pixels are
            // copied straight from it.
            if (finalBitmap.Format != PixelFormats.Bgra32)
            {
                var tmp = new FormatConvertedBitmap();
                tmp.BeginInit();
                tmp.Source = finalBitmap;
                tmp.DestinationFormat = PixelFormats.Bgra32;
                tmp.EndInit();
                finalBitmap = tmp;
            }

            width = finalBitmap.PixelWidth;
            height = finalBitmap.PixelHeight;
            var stride = width * sizeof(uint);
            var result = new uint[width * height];
            // The result is row-major: pixel (x, y) sits at y * width + x, and each uint holds one
            // packed Bgra32 pixel.
            finalBitmap.CopyPixels(result, stride, 0);
            return result;
        }

        public static Bgra8[,] ToBgra8Array(this BitmapSource source)
        {
            var finalBitmap = source;
            if (finalBitmap.Format != PixelFormats.Bgra32)
            {
                var tmp = new FormatConvertedBitmap();
                tmp.BeginInit();
                tmp.Source = finalBitmap;
                tmp.DestinationFormat = PixelFormats.Bgra32;
                tmp.EndInit();
                finalBitmap = tmp;
            }

            var width = finalBitmap.PixelWidth;
            var height = finalBitmap.PixelHeight;
            var stride = width * sizeof(uint);

            var buffer = new int[width * height];
            finalBitmap.CopyPixels(buffer, stride, 0);

            var result = new Bgra8[width, height];

            for (var y = height - 1; y > -1; --y)
            {
                for (var x = width - 1; x > -1; --x)
                {
                    // c is signed, so a pixel with alpha 0x80 or more is negative and the right
                    // shift fills with sign bits. The & 0xff mask still yields the right byte; for
                    // example, alpha 0xFF gives A = 255.
                    var c = buffer[y * width + x];
                    var pixel = new Bgra8
                    {
                        B = (byte)(c & 0xff),
                        G = (byte)((c >> 8) & 0xff),
                        R = (byte)((c >> 16) & 0xff),
                        A = (byte)((c >> 24) & 0xff)
                    };

                    result[x, y] = pixel;
                }
            }

            return result;
        }
    }
}
