/*
 * Resamples a BitmapData image in two separable passes, using the weight curve a subclass supplies
 * through GetValue and DefaultRadius. Resize converts the pixels to bytes and builds, for each
 * target column, a list of weighted source columns. It blends every source row into an
 * intermediate buffer, then repeats the same steps for rows to produce the final image. The
 * parallel loops write only their own slot, row or column, and each Parallel.For finishes before
 * the next starts. The subclasses combine the protected helpers Sinc, BlackmanExactWindow and
 * Clean.
 */
using Telranix.SolneVo.Imaging.Primitives;
using System.Threading.Tasks;

namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public abstract class ResizeFilterBase
    {
        /// <summary>
        /// Returns the weight for a sample at signed distance x in filter units. Resize divides by
        /// the sum of the weights, so only their relative size matters.
        /// </summary>
        public abstract double GetValue(double x);

        /// <summary>
        /// The half-width of the nonzero support in filter units, which Resize stretches by the
        /// inverse ratio when shrinking.
        /// </summary>
        public abstract double DefaultRadius
        {
            get;
        }

        /// <summary>
        /// Returns a new image and only reads the source. Each dimension becomes the ceiling of
        /// size times scaleFactor, so 100 times 0.333 gives 34.
        /// </summary>
        public BitmapData Resize(BitmapData source, double scaleFactor)
        {
            int sourceWidth = source.Width;
            int sourceHeight = source.Height;
            int targetWidth = (int)System.Math.Ceiling(sourceWidth * scaleFactor);
            int targetHeight = (int)System.Math.Ceiling(sourceHeight * scaleFactor);

            // A scale factor of zero or below, or an empty source, returns a 0 by 0 image with no
            // pixel array.
            if ((targetWidth < 1) || (targetHeight < 1))
            {
                return new BitmapData((Float3[])null, 0, 0);
            }

            // Raw BGR values.
            var sourcePixels = new Pixel[source.Pixels.Length];

            // Each channel is scaled by 255 and truncated, so 0.999 becomes 254.
            for (int i = source.Pixels.Length - 1; i > -1; i--)
            {
                sourcePixels[i] = new Pixel(source.Pixels[i]);
            }

            // The intermediate buffer has source-height rows and target-width columns.
            var resizedPixels = new Pixel[sourceHeight * targetWidth];
            var targetPixels = new Pixel[targetHeight * targetWidth];

            // Resize Horizontal.
            double horizontalScaleFactor = (double)targetWidth / sourceWidth;
            // The ratio uses the rounded target width. When shrinking, the kernel is stretched so
            // each output averages more source pixels: radius 2 at ratio 0.5 gives factor 4, and
            // width 9 sizes each tap array.
            double factor = (horizontalScaleFactor < 1.0 ? DefaultRadius / horizontalScaleFactor : DefaultRadius);
            int width = (int)System.Math.Floor((2.0 * factor) + 1);
            var contributionY = new Contribution[targetWidth];

            // Maps source distances back into filter units, so a stretched kernel is still
            // evaluated over its normal range.
            double scale = (horizontalScaleFactor < 1.0 ? horizontalScaleFactor : 1.0);

            Parallel.For(0, targetWidth, x =>
            {
                contributionY[x].n = 0;
                contributionY[x].p = new ContributionInfo[width];
                contributionY[x].t = 0.0;

                // The centre of target pixel x in source coordinates. For example, ratio 0.5 maps
                // x = 0 to 1.0.
                double center = (x + 0.5) / horizontalScaleFactor;
                // The span is clamped to the image, so edge pixels get fewer taps, and dividing by
                // t makes up for the missing weight.
                int left = System.Math.Max((int)System.Math.Floor(center - factor), 0);
                int right = System.Math.Min((int)System.Math.Ceiling(center + factor), sourceWidth - 1);

                for (int i = left; i <= right; i++)
                {
                    // The term i + 0.5 is the centre of source pixel i.
                    double density = GetValue(((center - i) - 0.5) * scale);

                    // Only nonzero weights are stored: n counts them and t sums them.
                    if (density != 0)
                    {
                        contributionY[x].p[contributionY[x].n].i = i;
                        contributionY[x].p[contributionY[x].n].w = density;

                        contributionY[x].t += density;
                        contributionY[x].n++;
                    }
                }
            });

            Parallel.For(0, sourceHeight, y =>
            {

                for (int x = targetWidth - 1; x > -1; x--)
                {
                    double sampleBlue = 0.0;
                    double sampleGreen = 0.0;
                    double sampleRed = 0.0;
                    int position;

                    for (int j = contributionY[x].n - 1; j > -1; j--)
                    {
                        double sample = contributionY[x].p[j].w;

                        if (sample == 0.0)
                        {
                            continue;
                        }

                        position = (y * sourceWidth) + contributionY[x].p[j].i;

                        sampleBlue += sourcePixels[position].B * sample;
                        sampleGreen += sourcePixels[position].G * sample;
                        sampleRed += sourcePixels[position].R * sample;
                    }

                    // Dividing by t makes the weights sum to 1. Clamping to 0..255 before the byte
                    // cast absorbs overshoot from negative lobes.
                    position = (y * targetWidth) + x;

                    // Same as MathEx.Clamp((double value, minValue, maxValue).
                    resizedPixels[position].B = (byte)System.Math.Min(System.Math.Max(sampleBlue / contributionY[x].t, 0), 255);
                    resizedPixels[position].G = (byte)System.Math.Min(System.Math.Max(sampleGreen / contributionY[x].t, 0), 255);
                    resizedPixels[position].R = (byte)System.Math.Min(System.Math.Max(sampleRed / contributionY[x].t, 0), 255);
                }
            });

            // Resize Vertical.
            double verticalScaleFactor = (double)targetHeight / sourceHeight;
            // Builds the row tap lists the same way as the column lists, reusing factor, width and
            // scale.
            factor = (verticalScaleFactor < 1.0 ? DefaultRadius / verticalScaleFactor : DefaultRadius);
            width = (int)System.Math.Floor((2.0 * factor) + 1);
            var contributionX = new Contribution[targetHeight];

            scale = (verticalScaleFactor < 1.0 ? verticalScaleFactor : 1.0);

            Parallel.For(0, targetHeight, y =>
            {
                contributionX[y].n = 0;
                contributionX[y].p = new ContributionInfo[width];
                contributionX[y].t = 0.0;

                double center = (y + 0.5) / verticalScaleFactor;
                int left = System.Math.Max((int)(center - factor), 0);
                int right = System.Math.Min((int)(center + factor), sourceHeight - 1);

                for (int i = left; i <= right; i++)
                {
                    double density = GetValue(((center - i) - 0.5) * scale);

                    if (density != 0)
                    {
                        contributionX[y].p[contributionX[y].n].i = i;
                        contributionX[y].p[contributionX[y].n].w = density;

                        contributionX[y].t += density;
                        contributionX[y].n++;
                    }
                }
            });

            Parallel.For(0, targetWidth, x =>
            {
                for (int y = targetHeight - 1; y > -1; y--)
                {
                    double sampleBlue = 0.0;
                    double sampleGreen = 0.0;
                    double sampleRed = 0.0;

                    for (int j = contributionX[y].n - 1; j > -1; j--)
                    {
                        double sample = contributionX[y].p[j].w;

                        if (sample == 0.0)
                        {
                            continue;
                        }

                        // resizedPixels is targetWidth wide, so source row i starts at i times
                        // targetWidth.
                        int position = x + (contributionX[y].p[j].i * targetWidth);

                        sampleBlue += resizedPixels[position].B * sample;
                        sampleGreen += resizedPixels[position].G * sample;
                        sampleRed += resizedPixels[position].R * sample;
                    }

                    int samplePosition = x + (y * targetWidth);

                    // Same as MathEx.Clamp((double value, minValue, maxValue).
                    targetPixels[samplePosition].B = (byte)System.Math.Min(System.Math.Max(sampleBlue / contributionX[y].t, 0), 255);
                    targetPixels[samplePosition].G = (byte)System.Math.Min(System.Math.Max(sampleGreen / contributionX[y].t, 0), 255);
                    targetPixels[samplePosition].R = (byte)System.Math.Min(System.Math.Max(sampleRed / contributionX[y].t, 0), 255);
                }
            });

            // Converting back divides by 255, so each output channel takes only 256 levels.
            var result = new Float3[targetPixels.Length];

            for (int i = targetPixels.Length - 1; i > -1; i--)
            {
                result[i] = targetPixels[i].ToFloat3();
            }

            return new BitmapData(result, targetWidth, targetHeight);
        }

        /// <summary>
        /// A sum of cosines whose coefficients add to exactly 1.0 at x = 0. Subclasses pass x /
        /// radius, which lies from 0 to 1.
        /// </summary>
        protected static double BlackmanExactWindow(double x)
        {
            return 0.42659071 + (0.49656062 * System.Math.Cos(System.Math.PI * x)) + (0.07684867 * System.Math.Cos((2 * System.Math.PI) * x));
        }

        /// <summary>
        /// Zeroes values below 1.25e-5 in magnitude, such as the tiny result Sinc gives at whole
        /// numbers, and otherwise returns x with its sign.
        /// </summary>
        protected static double Clean(double x)
        {
            double fX;
            fX = x;
            if (fX < 0)
            {
                fX = -fX;
            }
            const double epsilon = 1.25E-5;
            if (fX < epsilon)
            {
                return 0;
            }
            else
            {
                return x;
            }
        }

        /// <summary>
        /// Computes sin(pi x)/(pi x). Where |pi x| is below 0.01 it uses the series 1 - y*y/6 +
        /// y^4/120 with y = pi x, which avoids 0/0 and returns 1 at x = 0.
        /// </summary>
        protected static double Sinc(double x)
        {
            x *= System.Math.PI;

            if ((x < 0.01) && (x > -0.01))
            {
                return 1.0 + (x * x * (-1.0 / 6.0 + (x * x * 1.0 / 120.0)));
            }

            return System.Math.Sin(x) / x;
        }

        /// <summary>
        /// Twice DefaultRadius rounded up, for example 3 for a radius of 1.5 or 1.25.
        /// </summary>
        public int KernelRadius
        {
            get
            {
                return (int)System.Math.Ceiling(DefaultRadius * 2);
            }
        }

        protected ResizeFilterBase()
        {
            // Empty
        }

        /// <summary>
        /// A byte BGR triple, so blending inside Resize works on values from 0 to 255.
        /// </summary>
        private struct Pixel
        {
            public byte B;
            public byte G;
            public byte R;

            public Pixel(Float3 a)
            {
                B = (byte)(a.B * 255);
                G = (byte)(a.G * 255);
                R = (byte)(a.R * 255);
            }

            public Float3 ToFloat3()
            {
                Float3 res;
                res.B = B / 255f;
                res.G = G / 255f;
                res.R = R / 255f;
                return res;
            }
        }

        /// <summary>
        /// One tap: source index i and its weight w.
        /// </summary>
        private struct ContributionInfo
        {
            public int i;
            public double w;
        }

        /// <summary>
        /// The taps for one output column or row: n is the number of used entries in p, and t is
        /// the sum of their weights.
        /// </summary>
        private struct Contribution
        {
            public int n;
            public ContributionInfo[] p;
            public double t;
        }
    }
}
