/*
 * Sharpens a float image by pushing each interior pixel away from the weighted mean of its eight
 * neighbours, scaled by radius, while border rows and columns are copied unchanged. Rows run in
 * parallel, each reading only the input array and writing only its own row of a new output.
 */
using System.Threading.Tasks;
using Telranix.SolneVo.Imaging.Primitives;

namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering;

public class Sharper
{
    public static BitmapData Sharpen(BitmapData bitmapData, float radius)
    {
        float strength = radius;
        BitmapData source = bitmapData;
        // A zero strength returns the input object itself, not a copy.
        if (strength == 0)
        {
            return source;
        }

        Float3[] pixels = source.Pixels;
        var result = new Float3[pixels.Length];
        int width = source.Width;
        int lastRowStart = (source.Height - 1) * width;
        for (int x = 0; x < source.Width; ++x)
        {
            result[x] = pixels[x];
            result[lastRowStart + x] = pixels[lastRowStart + x];
        }

        for (int y = 0; y < source.Height; ++y)
        {
            result[y * width] = pixels[y * width];
            result[y * width + source.Width - 1] = pixels[y * width + source.Width - 1];
        }

        Parallel.For(1, source.Height - 1, y =>
        {
            for (int x = 1; x < source.Width - 1; ++x)
            {
                var value = pixels[(y - 1) * width + x] + pixels[y * width + x - 1];
                value += pixels[y * width + x + 1] + pixels[(y + 1) * width + x];
                value *= 2;
                value += pixels[(y - 1) * width + x - 1] + pixels[(y - 1) * width + x + 1];
                value += pixels[(y + 1) * width + x - 1] + pixels[(y + 1) * width + x + 1];
                // Edge neighbours weigh 2 and corners 1, so dividing by 12 gives their mean; with
                // centre 0.5, neighbours all 0.3 and strength 1 the result is 0.5 - (0.3 - 0.5) =
                // 0.7.
                value /= 12;
                value -= pixels[y * width + x];
                value = pixels[y * width + x] - value * strength;
                value.Clip();
                result[y * width + x] = value;
            }
        });
        return new BitmapData(result, source.Width, source.Height);
    }
}
