/*
 * Holds shadow, highlight, clarity and sigma amounts alongside pyramid tools for single-channel
 * float IppImages. Gaussian pyramids are built by repeated halving with a five-tap kernel, and
 * Laplacian detail pyramids are derived from them. Reconstructions sum the details back up from
 * the coarsest level. Scalar curves (remap, detail, phi) reshape individual values. Pyramid arrays
 * keep the finest level first, and level 0 from PyramidLayerDown and gaussian_pyramid is the
 * caller's image itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1202:Elements should be ordered by access", Justification = "<Pending>")]
    public class FLLFBitmap : ChainedBitmap
    {
        private float _shadows;
        private float _highlights;
        private float _clarity;
        private float _sigma;
        /// <summary>
        /// Symmetric five-tap weights that sum to 1 (2 × 0.06136 + 2 × 0.24477 + 0.38774), so
        /// smoothing keeps average brightness. The length sets the tap count passed to the instance
        /// pyramid calls.
        /// </summary>
        private float[] _kernel = new[] { 0.06136f, 0.24477f, 0.38774f, 0.24477f, 0.06136f };

        public FLLFBitmap(BitmapSource source, double shadows, double highlights, double clarity, double sigma = 0.1)
            : base(source)
        {
            _shadows = (float)shadows;
            _highlights = (float)highlights;
            _clarity = (float)clarity;
            _sigma = (float)sigma;
        }

        /// <summary>
        /// Returns N evenly spaced values from alpha to beta with spacing h = (beta - alpha) / (N -
        /// 1); for 0 to 1 with N = 5, h is 0.25 and the values are 0, 0.25, 0.5, 0.75, 1. Values
        /// come from repeated addition, so the last may differ from beta by rounding. N = 1 divides
        /// by zero, giving an infinite or NaN h, while o[0] is still alpha.
        /// </summary>
        float[] linspace(float alpha, float beta, int N, out float h)
        {
            h = (beta - alpha) / (N - 1);
            float[] o = new float[N];
            for (int i = 0; i < N; i++, alpha += h)
            {
                o[i] = alpha;
            }
            return o;
        }

        /// <summary>
        /// Builds layerCount levels, each half the previous size rounded up (101 becomes 51, then
        /// 26). A layerCount of 0 asks MathHelper.PyramidLevelCount for the count.
        /// </summary>
        IppImage[] PyramidLayerDown(IppImage src, int layerCount, Int32Rect sourceRect)
        {
            if (sourceRect == default(Int32Rect))
            {
                sourceRect = src.Bounds;
            }

            if (layerCount == 0)
            {
                layerCount = MathHelper.PyramidLevelCount(src.Size);
            }

            IppImage[] pyramid = new IppImage[layerCount];

            pyramid[0] = src;

            for (int i = 1; i < layerCount; ++i)
            {
                // New levels take src.Format, but the IPP call is the single-channel float
                // variant, so src must be 32f C1.
                IppImage dst = new((src.Width + 1) / 2, (src.Height + 1) / 2, src.Format);
                IPP.PyramidLayerDown_32f_C1R(src, src.Size, src.Stride, dst, dst.Size, dst.Stride, _kernel.Length, _kernel);
                pyramid[i] = dst;
                src = dst;
            }

            return pyramid;
        }

        /// <summary>
        /// Builds Laplacian detail layers, each being a level minus its upsampled half-size
        /// version. The first layerCount - 1 slots hold details and the coarse residual goes
        /// last.
        /// </summary>
        IppImage[] PyramidLayerDown2(IppImage src, int layerCount, Int32Rect sourceRect)
        {
            if (sourceRect == default(Int32Rect))
            {
                sourceRect = src.Bounds;
            }

            if (layerCount == 0)
            {
                layerCount = MathHelper.PyramidLevelCount(src.Size);
            }

            IppImage[] pyramid = new IppImage[layerCount];

            IppImage tmp = src;

            // Each pass halves tmp, upsamples the result back to tmp's exact size so odd
            // dimensions line up, and stores the difference. Only layerCount - 1 passes run, which
            // leaves the last slot for the coarsest level.
            for (int i = 0; i < layerCount - 1; ++i)
            {
                IppImage dst = new((tmp.Width + 1) / 2, (tmp.Height + 1) / 2, tmp.Format);
                IPP.PyramidLayerDown_32f_C1R(tmp, tmp.Size, tmp.Stride, dst, dst.Size, dst.Stride, _kernel.Length, _kernel);

                IppImage scaledUp = new(tmp.Width, tmp.Height, tmp.Format);
                IPP.PyramidLayerUp_32f_C1R(dst, dst.Size, dst.Stride, scaledUp, scaledUp.Size, scaledUp.Stride, _kernel.Length, _kernel);
                IppImage diff = new(tmp.Width, tmp.Height, tmp.Format);
                IPP.Sub_32f_C1R(tmp, tmp.Stride, scaledUp, scaledUp.Stride, diff, diff.Stride, scaledUp.Bounds);

                // Only the upsampled temporary is freed; diff stays in the result, and dst becomes
                // the next tmp.
                scaledUp.Dispose();

                pyramid[i] = diff;

                tmp = dst;
            }

            // With layerCount 1 the loop never runs, and this slot is src itself.
            pyramid[layerCount - 1] = tmp;

            return pyramid;
        }

        /// <summary>
        /// Rebuilds one full-size image from a detail pyramid. It starts from the coarsest entry,
        /// upsamples it to the next finer entry's size and adds that entry, repeating until it
        /// reaches pyr[0]'s size.
        /// </summary>
        public IppImage ReconstructLaplacianPyramid(IppImage[] pyr)
        {
            IppImage img = new IppImage(pyr[0].Width, pyr[0].Height, pyr[0].Format);
            int N = pyr.Length;
            IppImage lf = pyr[N - 1];

            int i = pyr.Length;
            // With a single-entry array the loop never runs, and img is returned as allocated.
            while (--i > 0)
            {
                IppImage lp = pyr[i - 1];
                IppImage pe = new IppImage(lp.Width, lp.Height, IppFormat.ippFormat_32f_C1);
                IPP.PyramidLayerUp_32f_C1R(lf, lf.Size, lf.Stride, pe, pe.Size, pe.Stride, _kernel.Length, _kernel);

                // Coarser steps add the detail in place into the upsampled buffer. The step that
                // reaches pyr[0]'s size writes the sum into img instead, which is the image
                // returned.
                if (pe.Size != img.Size)
                {
                    IPP.Add_32f_C1IR(lp, lp.Stride, pe, pe.Stride, pe.Bounds);
                }
                else
                {
                    IPP.Add_32f_C1R(lp, lp.Stride, pe, pe.Stride, img, img.Stride, img.Bounds);
                }

                lf = pe;
            }

            return img;
        }



        /// <summary>
        /// Halves src, rounding up, into a new 32f C1 image with IPP PyrDown, passing along the
        /// source's in-memory border setting. The output is single-channel whatever src's format.
        /// </summary>
        public static IppImage PyrDown(IppImage src, float[] kernel)
        {
            IppImage dst = new((src.Width + 1) / 2, (src.Height + 1) / 2, IppFormat.ippFormat_32f_C1);
            IPP.PyrDown_32f_C1R(src, src.Stride, dst, dst.Stride, src.Size, kernel, kernel.Length, src.BorderInMem);
            return dst;
        }

        /// <summary>
        /// Upsamples into a dst the caller has already sized, which lets odd sizes round-trip, e.g.
        /// 51 back to 101.
        /// </summary>
        public static void PyrUp(IppImage src, IppImage dst, float[] kernel)
        {
            IPP.PyramidLayerUp_32f_C1R(src, src.Size, src.Stride, dst, dst.Size, dst.Stride, kernel.Length, kernel);
        }

        /// <summary>
        /// levels counts level 0, which is src itself; a value of 0 or less never matches the
        /// count, so no cap applies. Halving stops once either side is below 2: a 5x3 image gives
        /// 5x3, 3x2, 2x1. Formats other than 32f C1 and C3 give an empty array.
        /// </summary>
        public static IppImage[] gaussian_pyramid(IppImage src, float[] kernel, int levels = int.MaxValue)
        {
            List<IppImage> mipmaps = new();

            if (src.Format == IppFormat.ippFormat_32f_C1)
            {
                mipmaps.Add(src);
                while (src.Width >= 2 && src.Height >= 2)
                {
                    if (mipmaps.Count == levels)
                    {
                        break;
                    }

                    IppImage dst = PyrDown(src, kernel);
                    mipmaps.Add(dst);
                    src = dst;
                }
            }
            else if (src.Format == IppFormat.ippFormat_32f_C3)
            {
                mipmaps.Add(src);
                while (src.Width >= 2 && src.Height >= 2)
                {
                    if (mipmaps.Count == levels)
                    {
                        break;
                    }

                    // For positive sizes, the ceiling of half equals (w + 1) / 2, so both branches
                    // halve the same way.
                    IppImage dst = new((int)Math.Ceiling(src.Width * 0.5f), (int)Math.Ceiling(src.Height * 0.5f), IppFormat.ippFormat_32f_C3);
                    IPP.PyramidLayerDown_32f_C3R(src, src.Size, src.Stride, dst, dst.Size, dst.Stride, kernel.Length, kernel);
                    mipmaps.Add(dst);
                    src = dst;
                }
            }

            return mipmaps.ToArray();
        }

        /// <summary>
        /// Every level except the last stores this level minus the upsampled next level (IPP Sub
        /// subtracts its first source from its second), the opposite sign of PyramidLayerDown2.
        /// The last level is a copy of the coarsest Gaussian level.
        /// </summary>
        private static IppImage[] laplacian_pyramid(IppImage src, float[] kernel, int levels = int.MaxValue)
        {
            IppImage[] g_pyr = gaussian_pyramid(src, kernel, levels);
            List<IppImage> l_pyr = new();
            for (int k = 0; k < g_pyr.Length; ++k)
            {
                IppImage b_k = g_pyr[k];
                // The coarsest level has no next level to subtract, so it is copied into a fresh
                // 32f C1 image.
                if (k == g_pyr.Length - 1)
                {
                    IppImage c_k = new(b_k.Width, b_k.Height, IppFormat.ippFormat_32f_C1);
                    IPP.Copy_32f_C1R(b_k, b_k.Stride, c_k, c_k.Stride, b_k.Bounds);
                    l_pyr.Add(c_k);
                }
                else
                {
                    IppImage b_kp = g_pyr[k + 1];
                    IppImage scaled_b_kp = new(b_k.Width, b_k.Height, IppFormat.ippFormat_32f_C1);
                    // The next level is upsampled to this level's exact size before the
                    // subtraction, and that temporary is freed right after.
                    PyrUp(b_kp, scaled_b_kp, kernel);
                    IppImage c_k = new(b_k.Width, b_k.Height, IppFormat.ippFormat_32f_C1);
                    IPP.Sub_32f_C1R(scaled_b_kp, scaled_b_kp.Stride, b_k, b_k.Stride, c_k, c_k.Stride, c_k.Bounds);
                    scaled_b_kp.Dispose();
                    l_pyr.Add(c_k);
                }
            }

            return l_pyr.ToArray();
        }

        /// <summary>
        /// Produces each level, coarsest first, by adding its detail layer to the upsampled
        /// reconstructed coarser level, undoing laplacian_pyramid. The levels argument is not
        /// consulted.
        /// </summary>
        private static IppImage[] reconstruct_laplacian_pyramid(IppImage[] l_pyr, float[] kernel, int levels = int.MaxValue)
        {
            List<IppImage> r_pyr = new();
            // Walks from coarse to fine. Inserting each result at the front keeps r_pyr[0] as the
            // coarser level just rebuilt and leaves index 0 of the final array at full resolution,
            // matching l_pyr's indexing.
            for (int k = l_pyr.Length - 1; k >= 0; --k)
            {
                IppImage l_k = l_pyr[k];
                if (k == l_pyr.Length - 1)
                {
                    IppImage b_k = new(l_k.Width, l_k.Height, IppFormat.ippFormat_32f_C1);
                    IPP.Copy_32f_C1R(l_k, l_k.Stride, b_k, b_k.Stride, l_k.Bounds);
                    r_pyr.Insert(0, b_k);
                }
                else
                {
                    IppImage b_kp = r_pyr[0];
                    IppImage scaled_b_kp = new(l_k.Width, l_k.Height, IppFormat.ippFormat_32f_C1);
                    PyrUp(b_kp, scaled_b_kp, kernel);
                    IppImage b_k = new(l_k.Width, l_k.Height, IppFormat.ippFormat_32f_C1);
                    IPP.Add_32f_C1R(scaled_b_kp, scaled_b_kp.Stride, l_k, l_k.Stride, b_k, b_k.Stride, b_k.Bounds);
                    scaled_b_kp.Dispose();
                    r_pyr.Insert(0, b_k);
                }
            }

            return r_pyr.ToArray();
        }



        /// <summary>
        /// Piecewise curve: values inside (-0.1, 0.1) are tripled, those above 0.1 are raised by
        /// 0.2 and those below -0.1 are lowered by 0.2. So 0.05 gives 0.15, 0.3 gives 0.5 and -0.3
        /// gives -0.5. Exactly 0.1 or -0.1 passes none of the three tests and yields 0.
        /// </summary>
        protected float remap(float x)
        {
            return (3.0f * x) * (Math.Abs(x) < 0.1f ? 1 : 0) + (x + 0.2f) * (x > 0.1f ? 1 : 0) + (x - 0.2f) * (x < -0.1f ? 1 : 0);
        }

        /// <summary>
        /// Maps a rectangle to the half-resolution grid: X and Y become ceil((v + 1) / 2), and
        /// sizes become floor((v + 1) / 2). So X = 4 and Width = 7 become 3 and 4.
        /// </summary>
        private static Int32Rect LowResolutionRect(Int32Rect inputRect)
        {
            return new Int32Rect()
            {
                X = (int)Math.Ceiling((inputRect.X + 1f) / 2f),
                Y = (int)Math.Ceiling((inputRect.Y + 1f) / 2f),
                Width = (int)Math.Floor((inputRect.Width + 1f) / 2f),
                Height = (int)Math.Floor((inputRect.Height + 1f) / 2f)
            };
        }

        /// <summary>
        /// The level count comes from the rectangle's size, capped by maxLevelCount. Level 0 is
        /// read from source with a border of (kernel length - 1) / 2 pixels, matching the kernel's
        /// radius (2 for five taps), filled with constant 0.
        /// </summary>
        public static IppImage[] CreateGaussianPyramid(BitmapSource source, Int32Rect sourceRect, float[] kernel, int maxLevelCount = int.MaxValue)
        {
            int levelCount = MathHelper.PyramidLevelCount(sourceRect.Size());
            levelCount = Math.Min(levelCount, maxLevelCount);
            int borderSize = (kernel.Length - 1) / 2;

            IppImage[] pyra = new IppImage[levelCount];

            pyra[0] = IppImage.Create(source, sourceRect, (Int32Thickness)borderSize, IppFormat.IppFormat_Invalid, IppChannelOrder.Default, null, IppiBorderType.ippBorderConst, 0f);

            for (int i = 1; i < levelCount; ++i)
            {
                pyra[i] = PyrDown(pyra[i - 1], kernel);
                sourceRect = LowResolutionRect(sourceRect);
            }

            return pyra;
        }

        /// <summary>
        /// Raises v1 to the power v2. For v2 below 1, the result is blended back toward v1 as w *
        /// pow + (1 - w) * v1, with w from MathHelper.Smoothstep of v1 * sigma, 0.01 and 0.02. For
        /// v1 = 0.25 and v2 = 0.5, pow is 0.5 before blending. A negative v1 with a fractional v2
        /// makes Math.Pow return NaN.
        /// </summary>
        private static float detail(float v1, float v2, float sigma)
        {
            float result = (float)Math.Pow(v1, v2);
            if (v2 < 1.0f)
            {
                float w = MathHelper.Smoothstep(v1 * sigma, 0.01f, 0.02f);
                result = w * result + (1 - w) * v1;
            }

            return result;
        }

        private static float _max_(float d, float sigma)
        {
            return sigma * d;
        }



        /// <summary>
        /// Maps a relative to b using x = a - b. Beyond ±2s the curve is linear, with slope b1
        /// above and b2 below, offset by ±s. Inside that range a quadratic blend meets those lines
        /// at ±2s; at x = 2s it gives b + s + s*b1. With b1 = b2 = 1 the curve is the identity: s =
        /// 0.1 and x = 0.1 give b + 0.1.
        /// </summary>
        private float phi(float a, float b, float s, float b1, float b2, float g)
        {
            float x = a - b;
            float y;
            if (x > 2 * s)
            {
                y = b + s + b1 * (x - s);
            }
            else if (x < -2 * s)
            {
                y = b - s + b2 * (x + s);
            }
            else if (x > 0)
            {
                float x1 = (x / (2.0f * s)).Clamp(0f, 1f);
                float x2 = x1 * x1;
                float x3 = 1.0f - x1;
                y = b + s * 2.0f * x3 * x1 + x2 * (s + s * b1);
            }
            else
            {
                float x1 = (-x / (2.0f * s)).Clamp(0f, 1f);
                float x2 = x1 * x1;
                float x3 = 1.0f - x1;
                y = b - s * 2.0f * x3 * x1 + x2 * (-s - s * b2);
            }

            // Adds g*x weighted by a Gaussian of variance s²/3. The term is zero at x = 0 and
            // fades once |x| is several times s; at s = 0.1 and x = 0.1 the weight is exp(-1.5),
            // about 0.22. s = 0 divides by zero.
            y += g * x * (float)Math.Exp(-x * x / (2.0 * s * s / 3.0));
            return y;
        }
    }
}
