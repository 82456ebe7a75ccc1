/*
 * Reduces fine noise in place by taking a detail layer, the image minus a blurred copy made by 2x2
 * averaging to half size and smooth upsampling back, and removing part of each pixel's detail
 * where that detail is small against the threshold. Atrous builds the detail on a copy,
 * Reconstruct upsamples rows through XConv and then columns, and Helper supplies the 5:10:1
 * weights both use.
 */
using Telranix.SolneVo.Imaging.Primitives;

namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public static class WaveletDenoiser
    {
        public static void Denoise(BitmapData source, float threshold)
        {
            if (threshold <= 0)
            {
                return;
            }

            // Stored inverted so the loop can multiply; a non-positive threshold has already
            // returned with no change.
            threshold = 1 / threshold;
            // copy of source data
            Float3[] temp = new Float3[source.Pixels.Length];
            System.Array.Copy(source.Pixels, temp, temp.Length);

            Atrous(temp, source.Width, source.Height);

            for (int j = 0; j < source.Height; j++)
            {
                for (int i = 0; i < source.Width; i++)
                {
                    Float3 pxl = temp[j * source.Width + i];
                    // Detail whose Norm1 is below one fifth of the threshold is damped; stronger
                    // detail is left as is.
                    float value = pxl.Norm1() * 5 * threshold;

                    if (value < 1)
                    {
                        float factor = value;
                        // Three steps of f*(2-f) give 1-(1-f)^8, rising fast toward 1; below 0.2
                        // it is remapped into 0.1..0.2, and the last step makes factor 1.1f-0.1.
                        // For value 0 this yields 0.01, removing 99% of the detail; for value 0.5
                        // about 0.996, removing under 1%.
                        factor *= 2 - factor;
                        factor *= 2 - factor;
                        factor *= 2 - factor;

                        if (factor < 0.2d)
                        {
                            factor *= 5;
                            factor = 0.1f * factor * factor + 0.1f;
                        }

                        factor = 1.1f * (factor - 1) + 1f;
                        source.Pixels[j * source.Width + i] -= pxl * (1 - factor);
                    }
                }
            }
        }

        /// <summary>
        /// Upsamples row y of data to 2*width samples in temp: each sample b with neighbours a and
        /// c yields the pair (5a+10b+c)/16 and (5c+10b+a)/16, and at the first and last sample the
        /// sample itself stands in for the missing neighbour.
        /// </summary>
        private static void XConv(Float3[][] data, int width, int y, Float3[] temp)
        {
            int s = 0;
            Float3 a = data[y][s];
            Float3 b = a = data[y][s];
            Float3 c = data[y][s + 1];
            int i = 0;
            temp[i++] = Helper(a, b, c);
            temp[i++] = Helper(c, b, a);

            for (int x = 1; x < width - 1; x++)
            {
                a = data[y][s];
                b = data[y][s + 1];
                c = data[y][s + 2];
                temp[i++] = Helper(a, b, c);
                temp[i++] = Helper(c, b, a);
                s++;
            }

            a = data[y][s];
            b = data[y][s + 1];
            c = data[y][s + 1];
            temp[i++] = Helper(a, b, c);
            temp[i] = Helper(c, b, a);
        }

        private static Float3[][] Reconstruct(Float3[][] data, int width, int height)
        {
            // The output has 2*height rows of 2*width; three upsampled rows rotate so each input
            // row is upsampled once, and the top and bottom rows reuse themselves as the neighbour
            // outside the image.
            Float3[][] result = new Float3[height * 2][];
            Float3[] up = new Float3[2 * width], c = new Float3[2 * width], down = new Float3[2 * width];

            XConv(data, width, 0, c);
            XConv(data, width, 0, down);

            for (int y = 0; y < height; y++)
            {
                Float3[] curUp = result[2 * y] = new Float3[width * 2];
                Float3[] curDown = result[2 * y + 1] = new Float3[width * 2];

                Float3[] tempUp = up;
                up = c;
                c = down;
                down = tempUp;

                if (y < height - 1)
                {
                    XConv(data, width, y + 1, down);
                }
                else
                {
                    XConv(data, width, y, down);
                }

                for (int x = width * 2 - 1; x > -1; x--)
                {
                    Float3 a, b, c1;
                    a = up[x];
                    b = c[x];
                    c1 = down[x];

                    curUp[x] = Helper(a, b, c1);
                    curDown[x] = Helper(c1, b, a);
                }
            }

            return result;
        }

        private static Float3 Helper(Float3 a, Float3 b, Float3 c)
        {
            return 0.0625f * (5 * a + 10 * b + c);
        }

        private static void Atrous(Float3[] data, int width, int height)
        {
            int i, j;
            // Half size rounded up, plus one when even: width 4 and width 5 both give 3.
            int hw = (width + 2) >> 1, hh = (height + 2) >> 1;
            Float3[][] persolsa = new Float3[hh][];
            for (j = hh - 1; j > -1; j--)
            {
                persolsa[j] = new Float3[hw];
            }

            for (j = height - 1; j > -1; j--)
            {
                for (i = width - 1; i > -1; i--)
                {
                    persolsa[j >> 1][i >> 1] += data[j * width + i];
                }
            }

            for (j = hh - 1; j > -1; j--)
            {
                for (i = hw - 1; i > -1; i--)
                {
                    persolsa[j][i] *= 0.25f;
                }
            }

            Float3[][] rebuilt = Reconstruct(persolsa, hw, hh);

            for (j = height - 1; j > -1; j--)
            {
                for (i = width - 1; i > -1; i--)
                {
                    // Only the top-left width by height part of the upsampled result is used;
                    // subtracting it leaves the detail layer in data.
                    data[j * width + i] -= rebuilt[j][i];
                }
            }
        }
    }
}
