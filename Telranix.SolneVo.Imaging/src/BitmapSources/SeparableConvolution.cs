using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Managed separable convolution for the filters that have no native path. Pixels outside the
    /// image repeat the nearest edge pixel.
    /// </summary>
    internal static class SeparableConvolution
    {
        /// <summary>
        /// rect grown by radius on every side, cut to the width x height image.
        /// </summary>
        public static Int32Rect Grow(Int32Rect rect, int radius, int width, int height)
        {
            int left = Math.Max(0, rect.X - radius);
            int top = Math.Max(0, rect.Y - radius);
            int right = Math.Min(width, rect.X + rect.Width + radius);
            int bottom = Math.Min(height, rect.Y + rect.Height + radius);
            return new Int32Rect(left, top, right - left, bottom - top);
        }

        /// <summary>
        /// data holds region (channels floats per pixel, rows packed); the result holds rect,
        /// which lies inside region, filtered by kernel along x then along y.
        /// </summary>
        public static float[] Convolve(float[] data, Int32Rect region, Int32Rect rect, int channels, float[] kernel)
        {
            int radius = (kernel.Length - 1) / 2;
            int rowLength = rect.Width * channels;
            float[] rows = new float[region.Height * rowLength];

            for (int y = 0; y < region.Height; y++)
            {
                for (int x = 0; x < rect.Width; x++)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        float sum = 0f;
                        for (int k = 0; k < kernel.Length; k++)
                        {
                            int sx = Math.Clamp(rect.X - region.X + x + k - radius, 0, region.Width - 1);
                            sum += kernel[k] * data[(y * region.Width + sx) * channels + c];
                        }
                        rows[y * rowLength + x * channels + c] = sum;
                    }
                }
            }

            float[] result = new float[rect.Height * rowLength];
            for (int y = 0; y < rect.Height; y++)
            {
                for (int i = 0; i < rowLength; i++)
                {
                    float sum = 0f;
                    for (int k = 0; k < kernel.Length; k++)
                    {
                        int sy = Math.Clamp(rect.Y - region.Y + y + k - radius, 0, region.Height - 1);
                        sum += kernel[k] * rows[sy * rowLength + i];
                    }
                    result[y * rowLength + i] = sum;
                }
            }
            return result;
        }
    }
}
