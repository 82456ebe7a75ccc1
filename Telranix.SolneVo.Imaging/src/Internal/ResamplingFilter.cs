/*
 * Resizes Rgb8 and Bgra8 pixel arrays with a separable filter whose shape comes from a subclass's
 * Kernel and Support. Resize runs a horizontal pass to the new width at the old height, then a
 * vertical pass to the new height. Each pass first computes, for every destination column or row,
 * the source indices and kernel weights that feed it. It then forms each output channel as the
 * weighted sum divided by the sum of the weights. Default is a shared HermiteFilter instance.
 */
using System;
using Telranix.SolneVo.Imaging.Utils;

namespace Telranix.SolneVo.Imaging.Internal {
    internal abstract class ResamplingFilter {

        public static readonly ResamplingFilter Default = new Resampling.HermiteFilter();

        /// <summary>
        /// Half-width of the kernel, in kernel units. When shrinking, the reach in source pixels is
        /// widened by dividing Support by the scale.
        /// </summary>
        protected double Support;

        private struct Contribution {

            public int Index;
            public double Weight;
        }

        /// <summary>
        /// Items is sized to the computed capacity, but only the first Count entries are filled.
        /// WeightSum is the sum of those weights and is the divisor in ToByte.
        /// </summary>
        private struct ContributionSet {

            public int Count;
            public Contribution[] Items;
            public double WeightSum;
        }

        protected abstract double Kernel(double x);

        /// <summary>
        /// Dividing by the weight sum makes the weights act as if normalized to 1. The result is
        /// then capped at 255 and its fraction truncated, so 127.9 becomes 127.
        /// </summary>
        private static byte ToByte(double value, double weightSum) {
            return (byte)Math.Min(value / weightSum, 255d);
        }

        /// <summary>
        /// Downscaling stretches the kernel over more source pixels, while upscaling keeps its
        /// reach at Support. Example with Support 1, 100 source pixels and 50 destination pixels:
        /// scale 0.5, kernelScale 0.5, radius 2, capacity 5. For index 0 the center is 1, first is
        /// 0 and last is 3, so the kernel is sampled at 0.25, -0.25, -0.75 and -1.25.
        /// </summary>
        private ContributionSet[] ComputeContributions(int destinationSize, int sourceSize) {
            double scale = (double)destinationSize / (double)sourceSize;
            var sets = new ContributionSet[destinationSize];
            double kernelScale = Math.Min(scale, 1d);
            double radius = scale < 1d ? Support / scale : Support;
            int capacity = (int)Math.Floor(2d * radius + 1d);
            for (int index = sets.Length - 1; index >= 0; index--) {
                var set = new ContributionSet { Count = 0, Items = new Contribution[capacity], WeightSum = 0d };
                // Maps the destination pixel's center back into source coordinates. The 0.5
                // offsets treat pixels as unit cells whose centers lie at half-integers.
                double center = (index + 0.5) / scale;
                // Indices are clipped to the source range, so edge pixels get fewer contributions
                // and rely on the WeightSum division to keep their level.
                int first = Math.Max((int)(center - radius), 0);
                int last = Math.Min((int)(center + radius), sourceSize - 1);
                for (int sourceIndex = first; sourceIndex <= last; sourceIndex++) {
                    double weight = Kernel((center - sourceIndex - 0.5) * kernelScale);
                    // Zero weights are skipped, so they take no slot and cost nothing in the
                    // resampling loops.
                    if (weight != 0d) {
                        set.Items[set.Count] = new Contribution { Index = sourceIndex, Weight = weight };
                        set.WeightSum += weight;
                        set.Count++;
                    }
                }
                sets[index] = set;
            }
            return sets;
        }

        /// <summary>
        /// Contributions depend only on the destination column, so they are computed once and
        /// reused for every row.
        /// </summary>
        private Rgb8[,] ResampleHorizontally(Rgb8[,] source, int destinationWidth, int sourceWidth, int height) {
            ContributionSet[] sets = ComputeContributions(destinationWidth, sourceWidth);
            var result = new Rgb8[destinationWidth, height];
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < destinationWidth; x++) {
                    ContributionSet set = sets[x];
                    double blue = 0d, green = 0d, red = 0d;
                    for (int n = set.Count - 1; n >= 0; n--) {
                        Contribution contribution = set.Items[n];
                        Rgb8 pixel = source[contribution.Index, y];
                        blue += pixel.B * contribution.Weight;
                        green += pixel.G * contribution.Weight;
                        red += pixel.R * contribution.Weight;
                    }
                    result[x, y] = new Rgb8 {
                        B = ToByte(blue, set.WeightSum),
                        G = ToByte(green, set.WeightSum),
                        R = ToByte(red, set.WeightSum)
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// One contribution set per destination row is reused across all columns, reading source[x,
        /// index] down each column.
        /// </summary>
        private Rgb8[,] ResampleVertically(Rgb8[,] source, int destinationHeight, int width, int sourceHeight) {
            ContributionSet[] sets = ComputeContributions(destinationHeight, sourceHeight);
            var result = new Rgb8[width, destinationHeight];
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < destinationHeight; y++) {
                    ContributionSet set = sets[y];
                    double blue = 0d, green = 0d, red = 0d;
                    for (int n = set.Count - 1; n >= 0; n--) {
                        Contribution contribution = set.Items[n];
                        Rgb8 pixel = source[x, contribution.Index];
                        blue += pixel.B * contribution.Weight;
                        green += pixel.G * contribution.Weight;
                        red += pixel.R * contribution.Weight;
                    }
                    result[x, y] = new Rgb8 {
                        B = ToByte(blue, set.WeightSum),
                        G = ToByte(green, set.WeightSum),
                        R = ToByte(red, set.WeightSum)
                    };
                }
            }
            return result;
        }

        /// <summary>
        /// The intermediate array is width by sourceHeight; for example, 100x80 to 50x40 goes
        /// through 50x80. The vertical pass then receives that array with the new width and the
        /// original height.
        /// </summary>
        internal Rgb8[,] Resize(Rgb8[,] source, int width, int height) {
            int sourceWidth = source.GetLength(0);
            int sourceHeight = source.GetLength(1);
            Rgb8[,] horizontal = ResampleHorizontally(source, width, sourceWidth, sourceHeight);
            return ResampleVertically(horizontal, height, width, sourceHeight);
        }

        /// <summary>
        /// Alpha is weighted and normalized the same way as the color channels, independently of
        /// them.
        /// </summary>
        private Bgra8[,] ResampleHorizontally(Bgra8[,] source, int destinationWidth, int sourceWidth, int height) {
            ContributionSet[] sets = ComputeContributions(destinationWidth, sourceWidth);
            var result = new Bgra8[destinationWidth, height];
            for (int y = 0; y < height; y++) {
                for (int x = 0; x < destinationWidth; x++) {
                    ContributionSet set = sets[x];
                    double blue = 0d, green = 0d, red = 0d, alpha = 0d;
                    for (int n = set.Count - 1; n >= 0; n--) {
                        Contribution contribution = set.Items[n];
                        Bgra8 pixel = source[contribution.Index, y];
                        blue += pixel.B * contribution.Weight;
                        green += pixel.G * contribution.Weight;
                        red += pixel.R * contribution.Weight;
                        alpha += pixel.A * contribution.Weight;
                    }
                    result[x, y] = new Bgra8 {
                        B = ToByte(blue, set.WeightSum),
                        G = ToByte(green, set.WeightSum),
                        R = ToByte(red, set.WeightSum),
                        A = ToByte(alpha, set.WeightSum)
                    };
                }
            }
            return result;
        }

        private Bgra8[,] ResampleVertically(Bgra8[,] source, int destinationHeight, int width, int sourceHeight) {
            ContributionSet[] sets = ComputeContributions(destinationHeight, sourceHeight);
            var result = new Bgra8[width, destinationHeight];
            for (int x = 0; x < width; x++) {
                for (int y = 0; y < destinationHeight; y++) {
                    ContributionSet set = sets[y];
                    double blue = 0d, green = 0d, red = 0d, alpha = 0d;
                    for (int n = set.Count - 1; n >= 0; n--) {
                        Contribution contribution = set.Items[n];
                        Bgra8 pixel = source[x, contribution.Index];
                        blue += pixel.B * contribution.Weight;
                        green += pixel.G * contribution.Weight;
                        red += pixel.R * contribution.Weight;
                        alpha += pixel.A * contribution.Weight;
                    }
                    result[x, y] = new Bgra8 {
                        B = ToByte(blue, set.WeightSum),
                        G = ToByte(green, set.WeightSum),
                        R = ToByte(red, set.WeightSum),
                        A = ToByte(alpha, set.WeightSum)
                    };
                }
            }
            return result;
        }

        internal Bgra8[,] Resize(Bgra8[,] source, int width, int height) {
            int sourceWidth = source.GetLength(0);
            int sourceHeight = source.GetLength(1);
            Bgra8[,] horizontal = ResampleHorizontally(source, width, sourceWidth, sourceHeight);
            return ResampleVertically(horizontal, height, width, sourceHeight);
        }
    }
}
