using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Primitives
{
    public partial class BitmapData
    {
        /// <summary>
        /// Reads sourceRect of the source as floats, with border extra pixels on every side taken
        /// from the source where it has them and repeated from its edge elsewhere. X and Y keep the
        /// rectangle's position in the source.
        /// </summary>
        public static BitmapData CreateFromBitmapSource(BitmapSource source, Int32Rect sourceRect, int border = 0)
        {
            BitmapSource floats = source.Format == PixelFormats.Rgba128Float
                ? source
                : new FormatConvertedBitmap(source, PixelFormats.Rgba128Float, null, 0);

            int left = Math.Max(0, sourceRect.X - border);
            int top = Math.Max(0, sourceRect.Y - border);
            int right = Math.Min(source.PixelWidth, sourceRect.X + sourceRect.Width + border);
            int bottom = Math.Min(source.PixelHeight, sourceRect.Y + sourceRect.Height + border);
            int readWidth = right - left;
            int readHeight = bottom - top;
            var read = new float[readWidth * readHeight * 4];
            floats.CopyPixels(new Int32Rect(left, top, readWidth, readHeight), read, readWidth * 16, 0);

            int pitch = sourceRect.Width + 2 * border;
            var pixels = new Float3[pitch * (sourceRect.Height + 2 * border)];
            var data = new BitmapData(pixels, sourceRect.Width, sourceRect.Height, border)
            {
                X = sourceRect.X,
                Y = sourceRect.Y
            };
            for (int y = -border; y < sourceRect.Height + border; y++)
            {
                int sy = Math.Clamp(sourceRect.Y + y, top, bottom - 1) - top;
                for (int x = -border; x < sourceRect.Width + border; x++)
                {
                    int sx = Math.Clamp(sourceRect.X + x, left, right - 1) - left;
                    int i = (sy * readWidth + sx) * 4;
                    pixels[data.GetIndex(x, y)] = new Float3 { R = read[i], G = read[i + 1], B = read[i + 2] };
                }
            }
            return data;
        }

        /// <summary>
        /// Writes the pixels, without the border, as 128-bit float RGB pixels with an alpha (or
        /// padding) of 1.
        /// </summary>
        public unsafe void CopyTo(IntPtr buffer, int bufferSize, int stride)
        {
            if ((long)stride * (Height - 1) + Width * 16L > bufferSize)
                throw new ArgumentOutOfRangeException(nameof(bufferSize));

            for (int y = 0; y < Height; y++)
            {
                float* row = (float*)(buffer + y * stride);
                for (int x = 0; x < Width; x++, row += 4)
                {
                    Float3 p = Pixels[GetIndex(x, y)];
                    row[0] = p.R;
                    row[1] = p.G;
                    row[2] = p.B;
                    row[3] = 1f;
                }
            }
        }
    }
}
