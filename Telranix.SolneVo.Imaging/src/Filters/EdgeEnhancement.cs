/*
 * Marks the edges of a colour image with a Canny-style detector and returns a copy in which pixels
 * near those edges are recoloured, blurred or sharpened, while the rest keep their source colour.
 * Process runs a fixed sequence of stages: grayscale into gray, optional histogram equalization,
 * separable smoothing and gradients through xx, yy, xy and yx, non-maximum suppression into edge,
 * chain tracing back into gray, flagging, optional blurring of the flags, and a final per-pixel
 * pass. The gray array is shared by every stage and changes meaning along the way, so the stages
 * only work in this order. The constructor allocates the buffers once, and Process refills them on
 * each call.
 */
using Telranix.SolneVo.Imaging.Primitives;
using System;
using System.Threading.Tasks;

namespace Telranix.SolneVo.Imaging.Filters
{
    /// <summary>
    /// Apply a specific Canny filter on Bitmap
    /// </summary>
    public sealed class EdgeEnhancement
    {
        #region CannyEdge Member

        /// <summary>
        /// Member storing the original image in grayscale.
        /// </summary>
        private int[] gray;

        /// <summary>
        /// Member storing the gradient magnitudes used to trace the edges.
        /// </summary>
        private readonly int[] edge;

        #endregion

        #region Core Data Members

        /// <summary>
        /// Member storing the global image spatial dimensions (width, height).
        /// </summary>
        private readonly BitmapData m_data;

        /// <summary>
        /// The following 4 fields are used when applying Gaussian Filter.
        /// </summary>
        private readonly float[] xx;
        /// <summary>
        /// xx holds each pixel's gray value smoothed vertically with the 1-D kernel, and yy the
        /// same value smoothed horizontally; both are written only away from the border, where the
        /// kernel fits.
        /// </summary>
        private readonly float[] yy;
        /// <summary>
        /// xy is the horizontal derivative of xx and serves as the x gradient component during
        /// suppression.
        /// </summary>
        private readonly float[] xy;
        /// <summary>
        /// yx is the vertical derivative of yy and serves as the y gradient component.
        /// </summary>
        private readonly float[] yx;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor fed with an image.
        /// </summary>
        /// <param name="source">
        /// The image to be processed. A <code>BitmapData</code> parameter:
        /// - a bitmap matrice
        /// - the width of the image
        /// - the height of the image
        ///</param>
        public EdgeEnhancement(BitmapData source)
        {
            // Every buffer is indexed elsewhere as Width * y + x, so the code relies on
            // Pixels.Length equalling Width * Height.
            m_data = source;
            gray = new int[source.Pixels.Length];
            edge = new int[source.Pixels.Length];
            xx = new float[source.Pixels.Length];
            yy = new float[source.Pixels.Length];
            xy = new float[source.Pixels.Length];
            yx = new float[source.Pixels.Length];
        }

        #endregion

        /// <summary>
        /// Builds and returns a new BitmapData and only reads the source pixels. blurRadius of 0 or
        /// less skips widening the edge region. A negative blurSharpen blurs, a positive one
        /// sharpens, and 0 leaves edge pixels at their source colour. A contrast of 0 skips the
        /// contrast step.
        /// </summary>
        public BitmapData Process(bool showEdge, bool isNormalizeContrast = false, float lowThreshold = 2.5f, float highThreshold = 7.5f, float gaussianKernelRadius = 2f, int gaussianKernelWidth = 16, float blurSharpen = 3f, float blurRadius = 5f, float contrast = 0f)
        {
            #region Convertion en niveaux de gris et Accentuation des couleurs

            // convert image to greyscale
            RgbToGrey();

            // normalize contrast if required
            if (isNormalizeContrast)
            {
                // equalizeHist
                EqualizeHist();
            }

            #endregion

            #region CANNY

            // Fills edge with suppressed gradient magnitudes, scaled by 100, computed from the
            // current gray values.
            ComputeGaussianKernel(gaussianKernelRadius, gaussianKernelWidth);

            // The thresholds are multiplied by 100 to match the scale of edge; with the defaults,
            // 2.5 becomes 250 and 7.5 becomes 750.
            int Clow = (int)Math.Round(lowThreshold * 100);
            int Chigh = (int)Math.Round(highThreshold * 100);

            // Afterwards gray is nonzero only on pixels that belong to a traced chain.
            CannyEdgeDetector(Clow, Chigh);

            // Turns chain pixels into -1 so that the blur and the final pass only need to test
            // whether a value is nonzero.
            InitEdgeData();

            if (blurRadius > 0)
            {
                #region BLUR

                // Replaces the flags with a density of nearby edge pixels, which widens the region
                // treated as edge; without this step only the chain pixels themselves are changed.
                Blur(blurRadius);

                #endregion
            }

            #endregion

            // Single colour given to every edge-region pixel when showEdge is set.
            Float3 edgeColor = new Float3(int.MaxValue);
            BitmapData regions = new BitmapData(new Float3[gray.Length], m_data.Width, m_data.Height);

            // The blur kernel is built once here and captured by the lambda, instead of being
            // rebuilt for each pixel.
            Func<int, int, Float3> effect;
            if (blurSharpen < 0)
            {
                // A negative blurSharpen selects blurring with its magnitude rounded up as radius;
                // for example, -1.2 gives radius 2 and a 4 by 4 kernel.
                int blurKernelRadius = (int)Math.Ceiling(-blurSharpen);
                float[,] blurKernel = ComputeGaussianKernel(blurKernelRadius);
                effect = (x, y) => ConvolutionWithBlurKernel(x, y, blurKernel, blurKernelRadius);
            }
            else
            {
                // Non-negative values sharpen, with blurSharpen as the strength.
                effect = (x, y) => ApplyEffect(x, y, blurSharpen);
            }

            for (int y = 0; y < m_data.Height; ++y)
            {
                for (int x = 0; x < m_data.Width; ++x)
                {
                    // Pixels outside the edge region keep the source colour; inside it they get
                    // edgeColor, or the effect followed by the contrast adjustment.
                    regions.Pixels[m_data.Width * y + x] = gray[m_data.Width * y + x] == 0
                        ? m_data.Pixels[m_data.Width * y + x]
                        : showEdge ? edgeColor : UpdateContrastAndClipPixel(effect(x, y), contrast);
                }
            }

            return regions;
        }

        /// <summary>
        /// Each output is 255 times the share of kernel weight that falls on nonzero gray pixels. A
        /// pixel whose window holds only edge pixels gets 255, and one with no edge pixels in its
        /// window gets 0.
        /// </summary>
        private void Blur(float blurRadius)
        {
            int blurKernelRadius = (int)Math.Ceiling(blurRadius);
            var blurKernel = ComputeGaussianKernel(blurKernelRadius);
            int stride = m_data.Width;

            // Results go into a separate array because each row reads neighbouring rows of gray;
            // writing in place would feed blurred values back into later windows. Each parallel
            // row writes only its own slice of this array.
            int[] blur = new int[gray.Length];

            // blur the edge result
            Parallel.For(0, m_data.Height - 1, (y) =>
            {
                // The window runs from y - r to y + r - 1, clipped to the image, matching the
                // kernel's 2r rows, and ystartKernel2 skips kernel rows that would fall above row
                // 0. For example, with r = 5 and y = 2, rows 0 to 6 are used with kernel rows 3 to
                // 9.
                int startY2 = Math.Max(y - blurKernelRadius, 0);
                int endY2 = Math.Min(y + blurKernelRadius, m_data.Height - 1);
                int ystartKernel2 = -Math.Min(y, blurKernelRadius) + blurKernelRadius;
                for (int x = m_data.Width - 1; x > -1; x--)
                {
                    int startX2 = Math.Max(x - blurKernelRadius, 0);
                    int endX2 = Math.Min(x + blurKernelRadius, m_data.Width - 1);
                    int xstartKernel2 = -Math.Min(x, blurKernelRadius) + blurKernelRadius;

                    float convolvedPixel = 0;
                    // Summing only the weights actually visited normalizes the result near the
                    // borders, where part of the kernel lies outside the image.
                    float kernelProportion = 0;
                    for (int j2 = startY2, j2k = ystartKernel2; j2 < endY2; j2++, j2k++)
                    {
                        for (int i2 = startX2, i2k = xstartKernel2; i2 < endX2; i2++, i2k++)
                        {
                            kernelProportion += blurKernel[i2k, j2k];
                            if (gray[stride * j2 + i2] != 0)
                            {
                                convolvedPixel += blurKernel[i2k, j2k];
                            }
                        }
                    }

                    // Scales the fraction of edge weight to 0–255; the clamp catches float
                    // rounding just above 255.
                    convolvedPixel *= 255f / kernelProportion;
                    if (convolvedPixel > 255)
                    {
                        convolvedPixel = 255;
                    }
                    blur[stride * y + x] = (int)convolvedPixel;
                }
            });

            // From here gray holds densities, and Process still treats any value above 0 as edge.
            gray = blur;
        }

        /// <summary>
        /// Computes a weighted average of the source colours over the same clipped window that Blur
        /// uses. It divides by the sum of the weights visited so that pixels near the border are
        /// not darkened.
        /// </summary>
        private Float3 ConvolutionWithBlurKernel(int x, int y, float[,] blurKernel, int blurKernelRadius)
        {
            int startY = Math.Max(y - blurKernelRadius, 0);
            int endY = Math.Min(y + blurKernelRadius, m_data.Height - 1);
            int ystartKernel = -Math.Min(y, blurKernelRadius) + blurKernelRadius;

            int startX = Math.Max(x - blurKernelRadius, 0);
            int endX = Math.Min(x + blurKernelRadius, m_data.Width - 1);
            int xstartKernel = -Math.Min(x, blurKernelRadius) + blurKernelRadius;

            int stride = m_data.Width;

            Float3[] data = this.m_data.Pixels;

            Float3 convolvedPixel = new Float3();
            float kernelProportion = 0;
            for (int j = startY, j2k = ystartKernel; j < endY; j++, j2k++)
            {
                for (int i = startX, i2k = xstartKernel; i < endX; i++, i2k++)
                {
                    convolvedPixel += data[stride * j + i] * blurKernel[i2k, j2k];
                    kernelProportion += blurKernel[i2k, j2k];
                }
            }

            convolvedPixel /= kernelProportion;
            convolvedPixel.Clip();
            return convolvedPixel;
        }

        /// <summary>
        /// Builds 1-D smoothing and derivative kernels with sigma gaussianKernelRadius, smooths
        /// gray separably and takes gradients from the result. Only pixels whose gradient magnitude
        /// is a local maximum across the edge keep a value in edge.
        /// </summary>
        private void ComputeGaussianKernel(float gaussianKernelRadius, int gaussianKernelWidth)
        {
            float[] nKernel = new float[gaussianKernelWidth];
            float[] nMinus1Kernel = new float[gaussianKernelWidth];

            int tal;
            // tal ends as the number of kernel taps: the loop stops at gaussianKernelWidth, or at
            // the first tap from 2 on whose Normal value is 0.005 or less. With sigma 2, Normal(6)
            // is about 0.011 and Normal(7) about 0.002, so tal is 7.
            for (tal = 0; tal < gaussianKernelWidth; ++tal)
            {
                float gaussianKernelDegreeProportion = Normal(tal, gaussianKernelRadius);
                if (gaussianKernelDegreeProportion <= 0.005f && tal >= 2)
                    break;

                float gaussianKernelSqrt = Normal(tal - 0.5f, gaussianKernelRadius);
                float kPlus1SqrtFF = Normal(tal + 0.5f, gaussianKernelRadius);
                // Each smoothing tap averages the Gaussian at the tap and half a step to either
                // side. Each derivative tap is the difference of the Gaussian half a step to
                // either side, which is 0 at tap 0 and negative from tap 1 on.
                nKernel[tal] = (gaussianKernelDegreeProportion + gaussianKernelSqrt + kPlus1SqrtFF) / 3f / (6.2831855f * gaussianKernelRadius * gaussianKernelRadius);
                nMinus1Kernel[tal] = kPlus1SqrtFF - gaussianKernelSqrt;
            }
            // The first passes skip tal - 1 columns and rows at each border, so every index map0 ±
            // (tal - 1) and map0 ± (tal - 1) * Width stays inside the array.
            int ydbeg = tal - 1;
            int yf = m_data.Width - (tal - 1);
            int ydi = m_data.Width * (tal - 1);
            int beglimit = m_data.Width * (m_data.Height - (tal - 1));
            int c;
            for (c = ydbeg; c < yf; c++)
            {
                for (int ydi2 = ydi; ydi2 < beglimit; ydi2 += m_data.Width)
                {
                    int map0 = c + ydi2;
                    // sum accumulates along the row and is stored in yy; sum1 accumulates along
                    // the column and is stored in xx.
                    float sum = gray[map0] * nKernel[0];
                    float sum1 = sum;
                    int ydg = 1;
                    int xdi = m_data.Width;
                    for (; ydg < tal; ydg++)
                    {
                        sum1 += nKernel[ydg] * (gray[map0 - xdi] + gray[map0 + xdi]);
                        sum += nKernel[ydg] * (gray[map0 - ydg] + gray[map0 + ydg]);
                        xdi += m_data.Width;
                    }
                    xx[map0] = sum1;
                    yy[map0] = sum;
                }
            }

            for (c = ydbeg; c < yf; c++)
            {
                for (int ydi2 = ydi; ydi2 < beglimit; ydi2 += m_data.Width)
                {
                    float sum = 0;
                    int map0 = c + ydi2;
                    for (int ydg = 1; ydg < tal; ydg++)
                    {
                        // Because the derivative taps are negative, left minus right gives a
                        // positive xy where the smoothed gray rises to the right.
                        sum += nMinus1Kernel[ydg] * (xx[map0 - ydg] - xx[map0 + ydg]);
                    }
                    xy[map0] = sum;
                }
            }

            for (c = tal; c < m_data.Width - tal; c++)
            {
                for (int ydi2 = ydi; ydi2 < beglimit; ydi2 += m_data.Width)
                {
                    float sum = 0;
                    int map0 = c + ydi2;
                    int xdi = m_data.Width;
                    for (int ydg = 1; ydg < tal; ydg++)
                    {
                        // Likewise, above minus below gives a positive yx where the smoothed gray
                        // rises downward.
                        sum += nMinus1Kernel[ydg] * (yy[map0 - xdi] - yy[map0 + xdi]);
                        xdi += m_data.Width;
                    }
                    yx[map0] = sum;
                }
            }

            // Suppression reads the 3 by 3 neighbourhood of gradients, so its range is one pixel
            // narrower on each side; edge entries outside it are not written here.
            ydbeg = tal;
            yf = m_data.Width - tal;
            ydi = m_data.Width * tal;
            beglimit = m_data.Width * (m_data.Height - tal);
            for (c = ydbeg; c < yf; c++)
            {
                for (int ydi2 = ydi; ydi2 < beglimit; ydi2 += m_data.Width)
                {
                    int map0 = c + ydi2;
                    // x0 and x2 are the pixels above and below, y0 and y2 those to the left and
                    // right, and x00, x02, x20 and x22 the up-left, up-right, down-left and
                    // down-right corners.
                    int x0 = map0 - m_data.Width;
                    int x2 = map0 + m_data.Width;
                    int y0 = map0 - 1;
                    int y2 = map0 + 1;
                    int x00 = x0 - 1;
                    int x02 = x0 + 1;
                    int x20 = x2 - 1;
                    int x22 = x2 + 1;

                    float fx = xy[map0];
                    float fy = yx[map0];
                    float e1 = DistanceCoupleNorm(fx, fy);

                    float e11 = DistanceCoupleNorm(xy[x0], yx[x0]);
                    float e12 = DistanceCoupleNorm(xy[x2], yx[x2]);
                    float e13 = DistanceCoupleNorm(xy[y0], yx[y0]);
                    float e14 = DistanceCoupleNorm(xy[y2], yx[y2]);
                    float e15 = DistanceCoupleNorm(xy[x02], yx[x02]);
                    float e16 = DistanceCoupleNorm(xy[x22], yx[x22]);
                    float e17 = DistanceCoupleNorm(xy[x20], yx[x20]);
                    float e18 = DistanceCoupleNorm(xy[x00], yx[x00]);

                    float tg;
                    // The sign of fx * fy picks which diagonal neighbours lie along the gradient,
                    // and the larger component picks between the vertical and horizontal
                    // neighbours. Each branch compares the centre magnitude, scaled by the larger
                    // component, with values interpolated on both sides along the gradient.
                    if ((fx * fy) <= 0.0)
                    {
                        if (Math.Abs(fx) >= Math.Abs(fy))
                        {
                            if (((tg = Math.Abs(fx * e1)) >= Math.Abs(fy * e15 - (fx + fy) * e14)) &&
                                tg > Math.Abs(fy * e17 - (fx + fy) * e13))
                            {
                                // Kept pixels store 100 times their magnitude, capped at 100000
                                // once the magnitude reaches 1000, and all others get 0. For
                                // example, magnitude 8.3 stores 830, which passes the default high
                                // threshold of 750.
                                edge[map0] = e1 >= 1000f ? 100000 : (int)(100f * e1);
                            }
                            else
                            {
                                edge[map0] = 0;
                            }
                        }
                        else
                        {
                            if (((tg = Math.Abs(fy * e1)) >= Math.Abs(fx * e15 - (fy + fx) * e11)) &&
                                tg > Math.Abs(fx * e17 - (fy + fx) * e12))
                            {
                                edge[map0] = e1 >= 1000f ? 100000 : (int)(100f * e1);
                            }
                            else
                            {
                                edge[map0] = 0;
                            }
                        }
                    }
                    else
                    {
                        if (Math.Abs(fx) >= Math.Abs(fy))
                        {
                            if (((tg = Math.Abs(fx * e1)) >= Math.Abs(fy * e16 + (fx - fy) * e14)) &&
                                tg > Math.Abs(fy * e18 + (fx - fy) * e13))
                            {
                                edge[map0] = e1 >= 1000f ? 100000 : (int)(100f * e1);
                            }
                            else
                            {
                                edge[map0] = 0;
                            }
                        }
                        else
                        {
                            if (((tg = Math.Abs(fy * e1)) >= Math.Abs(fx * e16 + (fy - fx) * e12)) &&
                                tg > Math.Abs(fx * e18 + (fy - fx) * e11))
                            {
                                edge[map0] = e1 >= 1000f ? 100000 : (int)(100f * e1);
                            }
                            else
                            {
                                edge[map0] = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stretches each channel away from 0.5 by the contrast factor, and 0 means no change
        /// rather than flat gray. For example, with contrast 2, 0.8 becomes 1.1 before Clip and 0.3
        /// becomes 0.1.
        /// </summary>
        private static Float3 UpdateContrastAndClipPixel(Float3 pixel, float contrast)
        {
            if (contrast == 0.0f)
            {
                return pixel;
            }

            pixel.B = (((float)pixel.B - 0.5f) * contrast) + 0.5f;
            pixel.G = (((float)pixel.G - 0.5f) * contrast) + 0.5f;
            pixel.R = (((float)pixel.R - 0.5f) * contrast) + 0.5f;
            pixel.Clip();

            return pixel;
        }

        /// <summary>
        /// Returns an unnormalized 2r by 2r Gaussian centred on index r, scaled so that the weight
        /// at distance r is 0.1. With r = 5 the divisor is about 10.86, giving 1 at the centre and
        /// exp(-25 / 10.86) ≈ 0.1 five steps away. Callers divide by the sum of the weights they
        /// visit.
        /// </summary>
        private static float[,] ComputeGaussianKernel(int kernelRadius)
        {
            int kernelHalfWidth = kernelRadius;
            kernelRadius *= 2;
            var nRf = new float[kernelRadius, kernelRadius];
            double radiansPerDegree = -2f * kernelHalfWidth * kernelHalfWidth / Math.Log(0.01);

            for (int j = 0; j < kernelRadius; j++)
            {
                for (int i = 0; i < kernelRadius; i++)
                {
                    double r = Math.Sqrt((i - kernelHalfWidth) * (i - kernelHalfWidth) + (j - kernelHalfWidth) * (j - kernelHalfWidth));
                    nRf[i, j] = (float)Math.Exp((-r * r) / radiansPerDegree);
                }
            }

            return nRf;
        }

        /// <summary>
        /// Marks pos, then moves to the first unmarked 8-neighbour, scanning by column and then by
        /// row, whose edge value reaches the threshold passed in, which CannyEdgeDetector sets to
        /// Clow. Each call follows a single path, and each step adds one level of recursion. A
        /// branch off that path is traced only if the raster scan later starts a new chain on it.
        /// </summary>
        private void CreateChain(int x, int y, int pos, int Chigh)
        {
            int startX = x == 0 ? x : x - 1;
            int endX = x == m_data.Width - 1 ? x : x + 1;
            int startY = y == 0 ? y : y - 1;
            int endY = y == m_data.Height - 1 ? y : y + 1;
            // The mark is the pixel's edge value, which is nonzero whenever the threshold is above
            // 0, so later steps and the raster scan skip this pixel.
            gray[pos] = edge[pos];
            for (int s = startX; s <= endX; s++)
            {
                for (int t = startY; t <= endY; t++)
                {
                    int pos2 = s + t * m_data.Width;
                    if ((t != y || s != x) && gray[pos2] == 0 && edge[pos2] >= Chigh)
                    {
                        CreateChain(s, t, pos2, Chigh);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Normal gaussian function
        /// </summary>
        /// <param name="x">
        /// Input x
        /// </param>
        /// <param name="sigma">
        /// The influence of the input x
        /// </param>
        /// <returns>
        /// The normal gaussian function value.
        /// </returns>
        private static float Normal(float x, float sigma)
        {
            return (float)Math.Exp(-(x * x) / (2f * sigma * sigma));
        }

        /// <summary>
        /// Euclidean length of (_x, _y), used as the gradient magnitude.
        /// </summary>
        private static float DistanceCoupleNorm(float _x, float _y)
        {
            return (float)Math.Sqrt(_x * _x + _y * _y);
        }

        /// <summary>
        /// Rebuilds gray through a lookup table derived from the cumulative histogram. Values must
        /// lie in 0 to 255 because they index 256-entry tables; RgbToGrey gives that range when
        /// channels are in 0 to 1.
        /// </summary>
        private void EqualizeHist()
        {
            int i;
            int[] hist = new int[256];

            // Generate frequency
            for (i = 0; i < gray.Length; i++)
            {
                hist[(int)gray[i]]++;
            }

            var mapping = new int[256];
            int oldOffset = 0,
                newOffset = 0;
            int numPixels = gray.Length;

            // Calculate mapping
            for (i = 0; i < hist.Length; i++)
            {
                oldOffset += hist[i];
                // mapped is the cumulative share of pixels up to level i on a 0–255 scale, and the
                // long cast keeps oldOffset * 255 from overflowing on large images. For example,
                // pixels 0, 0, 255 and 255 give mapped 127 at i = 0, so levels 1 to 127 map to 0.
                // They give mapped 255 at i = 255, so levels 128 to 255 map to 255.
                int mapped = (int)((long)oldOffset * 255 / numPixels);
                // Output levels newOffset + 1 through mapped receive level i. mapping[0] is never
                // written, so it stays 0.
                for (int k = newOffset + 1; k <= mapped; k++)
                {
                    mapping[k] = i;
                }
                newOffset = mapped;
            }

            // Set mapping
            for (i = 0; i < numPixels; i++)
            {
                gray[i] = mapping[gray[i]];
            }
        }

        /// <summary>
        /// Perform the CannyEdge detection feature on the image.
        /// </summary>
        /// <param name="Clow">
        /// Defines the Lower boundary
        /// </param>
        /// <param name="Chigh">
        /// Defines the Upper boundary
        /// </param>
        private void CannyEdgeDetector(int Clow, int Chigh)
        {
            // zero everything.
            Array.Clear(gray, 0, gray.Length);

            // gray now serves as the mark buffer, so 0 means not yet traced. A chain starts only
            // at a pixel reaching Chigh and then extends through neighbours reaching Clow.
            int pos = 0;
            for (int y = 0; y < m_data.Height; ++y)
            {
                for (int x = 0; x < m_data.Width; ++x)
                {
                    if (gray[pos] == 0 && edge[pos] >= Chigh)
                    {
                        CreateChain(x, y, pos, Clow);
                    }
                    ++pos;
                }
            }
        }

        /// <summary>
        /// Sharpen a pixel against its 3x3 neighbourhood.
        /// </summary>
        private Float3 ApplyEffect(int x, int y, float p)
        {
            Float3[] data = m_data.Pixels;

            // Border pixels lack a full neighbourhood, and strength 0 would change nothing, so
            // both cases return the source colour.
            if (p == 0 || x == 0 || y == 0 || x == m_data.Width - 1 || y == m_data.Height - 1)
            {
                return m_data.Pixels[m_data.Width * y + x];
            }

            // Averages the neighbours with weight 2 for the four direct ones and 1 for each
            // corner, 12 in all, excluding the centre. The result is centre + p * (centre -
            // average). For example, centre 0.6, average 0.4 and p = 3 give 1.2 before Clip.
            Float3 foo = data[(y - 1) * m_data.Width + x] + data[y * m_data.Width + x - 1];
            foo = foo + data[y * m_data.Width + x + 1] + data[(y + 1) * m_data.Width + x];
            foo = foo * 2;
            foo = foo + data[(y - 1) * m_data.Width + x - 1] + data[(y - 1) * m_data.Width + x + 1];
            foo = foo + data[(y + 1) * m_data.Width + x - 1] + data[(y + 1) * m_data.Width + x + 1];
            foo = foo / 12;
            foo = foo - data[y * m_data.Width + x];
            foo = data[y * m_data.Width + x] - foo * p;

            foo.Clip();
            return foo;
        }

        /// <summary>
        /// Convert from RGB color components to grayscale values.
        /// </summary>
        private void RgbToGrey()
        {
            for (int i = 0; i < m_data.Pixels.Length; i++)
            {
                Float3 pix = m_data.Pixels[i];
                // Weighted luma of the channels times 255, so channels in 0 to 1 give gray levels
                // 0 to 255.
                gray[i] = (int)Math.Round((0.299f * pix.R + 0.587f * pix.G + 0.114f * pix.B) * 255);
            }
        }

        /// <summary>
        /// Marks every edge location with -1 and all other locations with 0.
        /// </summary>
        private void InitEdgeData()
        {
            for (int i = 0; i < gray.Length; i++)
            {
                gray[i] = gray[i] > 0 ? -1 : 0;
            }
        }
    }
}
