using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public partial class ConvolvedBitmap
    {
        #region M:copyPixelsCore32F

        /// <summary>
        /// Convolves Gray32Float pixels with the square kernel (size x size values, row by row,
        /// size odd) and scales the sums by the multiplier. Pixels outside the image repeat the
        /// nearest edge pixel.
        /// </summary>
        private unsafe void copyPixelsCore32F(Int32Rect sourceRect, IntPtr buffer, int stride)
        {
            int size = (int)Math.Sqrt(_kernel.Length);
            int radius = size / 2;
            Int32Rect region = SeparableConvolution.Grow(sourceRect, radius, PixelWidth, PixelHeight);
            float[] data = new float[region.Width * region.Height];
            Source.CopyPixels(region, data, region.Width * 4, 0);

            for (int y = 0; y < sourceRect.Height; y++)
            {
                float* row = (float*)(buffer + y * stride);
                for (int x = 0; x < sourceRect.Width; x++)
                {
                    float sum = 0f;
                    for (int ky = 0; ky < size; ky++)
                    {
                        int sy = Math.Clamp(sourceRect.Y - region.Y + y + ky - radius, 0, region.Height - 1);
                        for (int kx = 0; kx < size; kx++)
                        {
                            int sx = Math.Clamp(sourceRect.X - region.X + x + kx - radius, 0, region.Width - 1);
                            sum += _kernel[ky * size + kx] * data[sy * region.Width + sx];
                        }
                    }
                    row[x] = sum * _multiplier;
                }
            }
        }

        #endregion
    }
}
