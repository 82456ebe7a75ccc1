/*
 * Renders a glow for four-channel 16-bit images. It blurs the colour channels of a region grown
 * around the rect and screens the blur over the originals.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class GlowedBitmap
{
    /// <summary>
    /// 64-bit formats (four 16-bit channels): the colour channels are blurred with the kernel and
    /// the blur is screened over the source, weighted by glow; alpha is kept.
    /// </summary>
    unsafe void CopyPixels16Bits(Int32Rect sourceRect, nint buffer, int stride)
    {
        const int channels = 4;
        // For an odd kernel, e.g. length 9, the radius is 4. The region is grown by that amount so
        // the blur near the rect's edges sees neighbours.
        int radius = (_kernel.Length - 1) / 2;
        Int32Rect region = SeparableConvolution.Grow(sourceRect, radius, PixelWidth, PixelHeight);

        ushort[] pixels = new ushort[region.Width * region.Height * channels];
        Source.CopyPixels(region, pixels, region.Width * channels * 2, 0);
        float[] data = new float[pixels.Length];
        for (int i = 0; i < pixels.Length; i++)
            data[i] = pixels[i] / 65535f;

        float[] blurred = SeparableConvolution.Convolve(data, region, sourceRect, channels, _kernel);
        float glow = (float)_glow;

        for (int y = 0; y < sourceRect.Height; y++)
        {
            ushort* row = (ushort*)(buffer + y * stride);
            // Offset of this output row within the grown region; the blurred array is indexed by
            // the rect alone.
            int sourceRow = (sourceRect.Y - region.Y + y) * region.Width + (sourceRect.X - region.X);
            for (int x = 0; x < sourceRect.Width; x++)
            {
                int s = (sourceRow + x) * channels;
                int b = (y * sourceRect.Width + x) * channels;
                for (int c = 0; c < 3; c++)
                {
                    float value = data[s + c];
                    // Screen blend, then a mix by glow. With value 0.5, blur 0.5 and glow 0.4,
                    // screen is 0.75, the output is 0.6, and that is stored as 39321.
                    float screen = 1f - (1f - value) * (1f - Math.Clamp(blurred[b + c], 0f, 1f));
                    row[x * channels + c] = (ushort)(Math.Clamp(value + glow * (screen - value), 0f, 1f) * 65535f + 0.5f);
                }
                row[x * channels + 3] = pixels[s + 3];
            }
        }
    }
}
