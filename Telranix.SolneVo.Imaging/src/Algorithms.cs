/*
 * Implements a local Laplacian filter on 32-bit float images for detail and tone adjustment.
 * LocalLaplacianFilter is the entry point. It can split colour into luminance and per-channel
 * ratios and can move values into the log domain. It then runs one of the filter cores: each
 * builds a Gaussian pyramid of the input, remaps the whole image around sampled intensities with
 * r_gray, takes Laplacian pyramid coefficients of the remapped images and collapses them with
 * reconstruct_laplacian_pyramid. The per-pixel helpers (log, exp, power, max, clamp, scale) each
 * allocate a new image and leave their input unchanged, and the cores pass the static five-tap
 * kernel to every pyramid build and reconstruction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Holds only static routines and no per-instance state; the one shared field, kernel, is never
    /// written by the code here.
    /// </summary>
    public class Algorithms
    {
        //
        // g0: pixel intensity
        // sigma_r
        // alpha: 0 - 1 for details, e.g. 0.5
        // beta: 0 - 1 for clipping
        //
        // non linear mapping used for local Laplacian filter
        private static float detail_curve(float a, float b, float c)
        {
            // Raises the normalised distance a to the power b; with b = 1 this returns a
            // unchanged, so alpha = 1 leaves details as they are. Example: a = 0.5, b = 0.5 gives
            // about 0.707, enlarging small differences.
            float res = (float)Math.Pow(a, b);
            if (b < 1f)
            {
                // For b < 1 the power result is blended with the identity a, using a weight f from
                // MathHelper.Smoothstep of a * c between 0.01 and 0.02; at both call sites c is
                // sigma_r, so a * c is the absolute difference from g0.
                float f = MathHelper.Smoothstep(a * c, 0.01f, 0.02f);
                res = f * res + (1 - f) * a;
            }
            return res;
        }

        // remapping function
        private static float edge_curve(float a, float b)
        {
            // Linear scaling of the distance beyond sigma_r: b = 1 passes the edge range through
            // unchanged and b < 1 compresses it.
            return b * a;
        }

        /// <summary>
        /// Produces a one-channel image as a weighted sum of the three channels. The three weights
        /// add up to 1, so a pixel with equal channels keeps that value. Any format other than
        /// three-channel float throws ArgumentException.
        /// </summary>
        public static IppImage luminance(IppImage I)
        {
            if (I.Format == IppFormat.ippFormat_32f_C3)
            {
                IppImage Iy = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1, I.BorderInMem);
                // Converts the whole buffer including its border, so the result lines up with the
                // BoundsWithBorder loops in ratio and reintroduce_color.
                IPP.ColorToGray_32f_C3C1R(
                    I, I.Stride, Iy, Iy.Stride, I.BoundsWithBorder,
                    new float[3] { 0.32786885f, 0.6557377f, 1f / 61f });
                return Iy;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }

        }

        /// <summary>
        /// Returns each colour channel divided by the pixel's luminance, so reintroduce_color can
        /// later multiply a processed luminance back in. IY must be one channel with the same
        /// BoundsWithBorder as I, because its pointer advances one float per pixel while I's
        /// advances three.
        /// </summary>
        public static unsafe IppImage ratio(IppImage I, IppImage IY, float eps)
        {
            if (I.Format == IppFormat.ippFormat_32f_C3)
            {
                IppImage Iratio = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pIratio = (float*)Iratio.GetBuffer(r.X, r.Y + h);
                    float* pIY = (float*)IY.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        // eps keeps the division finite where luminance is zero. Example: Y = 0.5
                        // and channels (0.25, 0.5, 1.0) give ratios of about (0.5, 1, 2).
                        float k = 1.0f / (*pIY++ + eps);

                        *pIratio++ = (*pI++) * k;
                        *pIratio++ = (*pI++) * k;
                        *pIratio++ = (*pI++) * k;
                    }
                }

                return Iratio;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }

        }


        public static unsafe IppImage reintroduce_color(IppImage I, IppImage Iratio)
        {
            if (I.Format == IppFormat.ippFormat_32f_C1)
            {
                IppImage Icolor = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pIratio = (float*)Iratio.GetBuffer(r.X, r.Y + h);
                    float* pIcolor = (float*)Icolor.GetBuffer(r.X, r.Y + h);

                    // The luminance pointer advances only after the third channel, so all three
                    // channels of a pixel use the same luminance value.
                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pIcolor++ = (*pI) * (*pIratio++);
                        *pIcolor++ = (*pI) * (*pIratio++);
                        *pIcolor++ = *pI++ * (*pIratio++);
                    }
                }

                return Icolor;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }
        }

        /// <summary>
        /// Takes the natural log of value + eps for every float, one or three channels, and returns
        /// the smallest and largest log seen over all channels and the border area. Example: with
        /// eps = 0.000001 a zero pixel becomes about -13.8 and 1 becomes about 0.
        /// </summary>
        public static unsafe IppImage to_log(IppImage I, float eps, out float min, out float max)
        {
            // Sentinels chosen so the first value replaces both; float.MinValue is the most
            // negative float, not the smallest positive one.
            min = float.MaxValue;
            max = float.MinValue;

            if (I.Format == IppFormat.ippFormat_32f_C1)
            {
                IppImage Ilog = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pIlog = (float*)Ilog.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        float value = (float)Math.Log(((*pI++) + eps));

                        min = Math.Min(min, value);
                        max = Math.Max(max, value);

                        *pIlog++ = value;
                    }
                }

                return Ilog;
            }
            else if (I.Format == IppFormat.ippFormat_32f_C3)
            {
                IppImage Ilog = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pIlog = (float*)Ilog.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        float value = (float)Math.Log(((*pI++) + eps));

                        min = Math.Min(min, value);
                        max = Math.Max(max, value);

                        *pIlog++ = value;

                        value = (float)Math.Log(((*pI++) + eps));

                        min = Math.Min(min, value);
                        max = Math.Max(max, value);

                        *pIlog++ = value;

                        value = (float)Math.Log(((*pI++) + eps));

                        min = Math.Min(min, value);
                        max = Math.Max(max, value);

                        *pIlog++ = value;
                    }
                }

                return Ilog;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }

        }

        public static unsafe IppImage from_log(IppImage Ilog, float eps)
        {
            if (Ilog.Format == IppFormat.ippFormat_32f_C1)
            {
                IppImage I = new IppImage(Ilog.Width, Ilog.Height, IppFormat.ippFormat_32f_C1, Ilog.BorderInMem);

                Int32Rect r = Ilog.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pIlog = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pI = (float*)Ilog.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pIlog++ = (float)Math.Exp(*pI++) - eps;
                    }
                }

                return I;
            }
            else if (Ilog.Format == IppFormat.ippFormat_32f_C3)
            {
                IppImage I = new IppImage(Ilog.Width, Ilog.Height, IppFormat.ippFormat_32f_C3, Ilog.BorderInMem);

                Int32Rect r = Ilog.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pIlog = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pI = (float*)Ilog.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pIlog++ = (float)Math.Exp(*pI++) - eps;
                        *pIlog++ = (float)Math.Exp(*pI++) - eps;
                        *pIlog++ = (float)Math.Exp(*pI++) - eps;
                    }
                }

                return I;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }

        }

        /// <summary>
        /// Raises every float to gamma with Math.Pow, keeping the channel count.
        /// </summary>
        public static unsafe IppImage pow(IppImage I, float gamma)
        {
            if (I.Format == IppFormat.ippFormat_32f_C1)
            {
                IppImage O = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pO = (float*)O.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pO++ = (float)Math.Pow(*pI++, gamma);
                    }
                }

                return O;
            }
            else if (I.Format == IppFormat.ippFormat_32f_C3)
            {
                IppImage O = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pO = (float*)O.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pO++ = (float)Math.Pow(*pI++, gamma);
                        *pO++ = (float)Math.Pow(*pI++, gamma);
                        *pO++ = (float)Math.Pow(*pI++, gamma);
                    }
                }

                return O;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }

        }

        /// <summary>
        /// Raises every float below value to value; LocalLaplacianFilter uses it with 0 to drop
        /// values that filtering pushed below zero.
        /// </summary>
        public static unsafe IppImage max(IppImage I, float value)
        {
            if (I.Format == IppFormat.ippFormat_32f_C1)
            {
                IppImage O = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pO = (float*)O.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pO++ = Math.Max(*pI++, value);
                    }
                }

                return O;
            }
            else if (I.Format == IppFormat.ippFormat_32f_C3)
            {
                IppImage O = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pO = (float*)O.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pO++ = Math.Max(*pI++, value);
                        *pO++ = Math.Max(*pI++, value);
                        *pO++ = Math.Max(*pI++, value);
                    }
                }

                return O;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }

        }

        /// <summary>
        /// Clamps every float into [min, max] through the Clamp extension; LocalLaplacianFilter
        /// uses it with 0 and 1 as its last step when beta &lt;= 1.
        /// </summary>
        public static unsafe IppImage saturate(IppImage I, float min, float max)
        {
            if (I.Format == IppFormat.ippFormat_32f_C1)
            {
                IppImage O = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pO = (float*)O.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pO++ = (*pI++).Clamp(min, max);
                    }
                }

                return O;
            }
            else if (I.Format == IppFormat.ippFormat_32f_C3)
            {
                IppImage O = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3, I.BorderInMem);

                Int32Rect r = I.BoundsWithBorder;

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                    float* pO = (float*)O.GetBuffer(r.X, r.Y + h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        *pO++ = (*pI++).Clamp(min, max);
                        *pO++ = (*pI++).Clamp(min, max);
                        *pO++ = (*pI++).Clamp(min, max);
                    }
                }

                return O;
            }
            else
            {
                throw new System.ArgumentException("invalid image format");
            }
            
        }

        /// <summary>
        /// Scales every float by value. Any format other than three-channel float is treated as one
        /// channel, and each row is walked as Width * channels consecutive floats.
        /// </summary>
        private static unsafe IppImage mulc(IppImage I, float value)
        {
            int channels = I.Format == IppFormat.ippFormat_32f_C3 ? 3 : 1;
            IppImage O = new IppImage(I.Width, I.Height, I.Format, I.BorderInMem);

            Int32Rect r = I.BoundsWithBorder;

            for (int h = 0; h < r.Height; ++h)
            {
                float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                float* pO = (float*)O.GetBuffer(r.X, r.Y + h);

                for (int w = 0; w < r.Width * channels; ++w)
                {
                    *pO++ = *pI++ * value;
                }
            }

            return O;
        }

        /// <summary>
        /// Five-tap smoothing kernel whose taps add up to 1, so smoothing keeps the level of a flat
        /// image. The pyramid methods receive a parameter of the same name that hides this field;
        /// the filter cores pass this field to it.
        /// </summary>
        private static float[] kernel = new float[5] { 0.05f, 0.25f, 0.4f, 0.25f, 0.05f };

        /// <summary>
        /// Builds a list whose level 0 is src itself, not a copy, followed by smoothed, halved
        /// images. Each size is the ceiling of half the previous, and building stops once width or
        /// height is below 2 or the list holds levels entries. Example: 5x3 gives 5x3, 3x2, 2x1.
        /// Formats other than one- or three-channel float return an empty list. Since level 0 is
        /// the caller's image, disposing every layer disposes src too.
        /// </summary>
        public static List<IppImage> gaussian_pyramid(IppImage src, float[] kernel, int levels = int.MaxValue)
        {
            List<IppImage> layers = new List<IppImage>();

            if (src.Format == IppFormat.ippFormat_32f_C1)
            {
                layers.Add(src);

                while (src.Width >= 2 && src.Height >= 2)
                {
                    if (layers.Count == levels)
                        break;

                    // New levels are allocated without a border argument, unlike the per-pixel
                    // helpers, which copy BorderInMem.
                    IppImage I = new IppImage(
                        (int)Math.Ceiling(src.Width * 0.5f),
                        (int)Math.Ceiling(src.Height * 0.5f),
                        IppFormat.ippFormat_32f_C1);

                    // IPP's pyramid-down call smooths src with kernel and writes the half-size
                    // result into I.
                    IPP.PyramidLayerDown_32f_C1R(
                        src,
                        src.Size,
                        src.Stride,
                        I,
                        I.Size,
                        I.Stride,
                        kernel.Length,
                        kernel);

                    layers.Add(I);

                    src = I;
                }
            }
            else if (src.Format == IppFormat.ippFormat_32f_C3)
            {
                layers.Add(src);

                while (src.Width >= 2 && src.Height >= 2)
                {
                    if (layers.Count == levels)
                        break;

                    IppImage I = new IppImage(
                        (int)Math.Ceiling(src.Width * 0.5f),
                        (int)Math.Ceiling(src.Height * 0.5f),
                        IppFormat.ippFormat_32f_C3);

                    IPP.PyramidLayerDown_32f_C3R(
                        src,
                        src.Size,
                        src.Stride,
                        I,
                        I.Size,
                        I.Stride,
                        kernel.Length,
                        kernel);

                    layers.Add(I);

                    src = I;
                }
            }

            return layers;
        }


        /// <summary>
        /// Allocates levels, without filling them, in the same size sequence gaussian_pyramid
        /// produces for the same w, h and levels, so the cores can store one coefficient per
        /// Gaussian pixel at matching indices. Only level 0 uses format; every smaller level is
        /// one-channel.
        /// </summary>
        public static List<IppImage> create_pyramid(int w, int h, IppFormat format, int levels = int.MaxValue)
        {
            List<IppImage> layers = new List<IppImage>();

            IppImage src = new IppImage(w, h, format);

            layers.Add(src);

            while (src.Width >= 2 && src.Height >= 2)
            {
                if (layers.Count == levels)
                    break;

                IppImage I = new IppImage(
                    (int)Math.Ceiling(src.Width * 0.5f),
                    (int)Math.Ceiling(src.Height * 0.5f),
                    IppFormat.ippFormat_32f_C1);

                layers.Add(I);

                src = I;
            }

            return layers;
        }

        /// <summary>
        /// Each level except the last is G[i] minus G[i + 1] upsampled back to G[i]'s size, the
        /// detail lost between the two scales; the last level is a copy of the coarsest Gaussian
        /// level. Only one-channel input fits here: every level is allocated one-channel and the
        /// IPP calls are the C1 variants.
        /// </summary>
        private static List<IppImage> laplacian_pyramid(IppImage src, float[] kernel, int levels = int.MaxValue)
        {
            List<IppImage> L = new List<IppImage>();

            List<IppImage> G = gaussian_pyramid(src, kernel, levels);

            for (int i = 0; i < G.Count; ++i)
            {
                IppImage I = G[i];

                if (i == G.Count - 1)
                {
                    IppImage layer = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1);

                    IPP.Copy_32f_C1R(I, I.Stride, layer, layer.Stride, I.Bounds);

                    L.Add(layer);
                }
                else
                {
                    IppImage Gi = G[i + 1];
                    IppImage tmp = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1);

                    IPP.PyramidLayerUp_32f_C1R(
                        Gi,
                        Gi.Size,
                        Gi.Stride,
                        tmp,
                        tmp.Size,
                        tmp.Stride,
                        kernel.Length,
                        kernel);

                    IppImage layer = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1);

                    // IPP subtraction writes the second operand minus the first, so layer = I -
                    // tmp.
                    IPP.Sub_32f_C1R(tmp, tmp.Stride, I, I.Stride, layer, layer.Stride, layer.Bounds);

                    // The upsampled temporary is released at once; G[0] is the caller's src, so
                    // disposing all of G would dispose it too.
                    tmp.Dispose();

                    L.Add(layer);
                }
            }

            return L;
        }

        /// <summary>
        /// Inverts laplacian_pyramid: starting from the coarsest level it upsamples, adds the next
        /// finer detail level and repeats down to level 0. Example with three levels: up(L2) + L1,
        /// then up of that sum + L0 written into src.
        /// </summary>
        public static IppImage reconstruct_laplacian_pyramid(List<IppImage> L, float[] kernel)
        {
            IppImage src = new IppImage(L[0].Width, L[0].Height, L[0].Format);

            IppImage Lo = L.Last();

            int count = L.Count;

            while (--count > 0)
            {
                IppImage Li = L[count - 1];

                // Each upsampled image is allocated one-channel, so the pyramid is expected to be
                // one-channel throughout.
                IppImage I = new IppImage(Li.Width, Li.Height, IppFormat.ippFormat_32f_C1);

                IPP.PyramidLayerUp_32f_C1R(
                    Lo,
                    Lo.Size,
                    Lo.Stride,
                    I,
                    I.Size,
                    I.Stride,
                    kernel.Length,
                    kernel);

                // Intermediate sums are added in place into I; only when the upsampled image
                // reaches the size of L[0] is the sum written into src, which is allocated up
                // front in L[0]'s format.
                if (I.Size != src.Size)
                {
                    IPP.Add_32f_C1IR(Li, Li.Stride, I, I.Stride, I.Bounds);
                }
                else
                {
                    IPP.Add_32f_C1R(Li, Li.Stride, I, I.Stride, src, src.Stride, src.Bounds);
                }

                Lo = I;
            }

            return src;
        }

        // The cores work on single-channel pyramids, so a three-channel image is filtered one
        // channel at a time and the results are put back together.
        private static IppImage per_channel(IppImage I, Func<IppImage, IppImage> filter)
        {
            // Any format other than three-channel float goes straight to filter.
            if (I.Format != IppFormat.ippFormat_32f_C3)
                return filter(I);

            IppImage O = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3);

            for (int c = 0; c < 3; ++c)
            {
                IppImage Ic = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1);

                // Offsetting the pointer by c floats and using the three-to-one copy extracts
                // channel c; the one-to-three copy below writes the filtered plane back into the
                // same interleaved position of O.
                IPP.Copy_32f_C3C1R((nint)I + c * sizeof(float), I.Stride, Ic, Ic.Stride, I.Bounds);

                IppImage Oc = filter(Ic);

                IPP.Copy_32f_C1C3R(Oc, Oc.Stride, (nint)O + c * sizeof(float), O.Stride, O.Bounds);

                // Both the filter's result and the extracted plane are disposed for each channel,
                // so filter must return an image of its own rather than its argument.
                Oc.Dispose();
                Ic.Dispose();
            }

            return O;
        }

        /// <summary>
        /// Exact local Laplacian filter. For each level k and each pixel of the Gaussian pyramid,
        /// the whole input is remapped around that pixel's value g0, a Laplacian pyramid of the
        /// remapped image is built, and its level-k coefficient at the same position goes into the
        /// output pyramid, which is then collapsed. Each coefficient costs a full-image remap and
        /// pyramid. It differs from lapfilter_core_gray only by processing rows in parallel.
        /// </summary>
        public static unsafe IppImage lapfilter_core_color(IppImage I, float sigma_r, float alpha, float beta)
        {
            var gp = gaussian_pyramid(I, kernel);
            // gp and lp come from the same dimensions with no level limit, so gp[k] and lp[k] have
            // equal sizes for every k.
            var lp = create_pyramid(I.Width, I.Height, I.Format);

            for (int k = 0; k < lp.Count; ++k)
            {
                var r = gp[k];
                var c = lp[k];

                Parallel.For(0, r.Height, y =>
                {
                    var pR = (float*)r.GetBuffer(0, y);
                    var pC = (float*)c.GetBuffer(0, y);

                    for (int x = 0; x < r.Width; ++x)
                    {
                        float g0 = *pR++;

                        // The pyramids are single channel; a colour image comes here one channel
                        // at a time through per_channel.
                        var rr = r_gray(I, g0, sigma_r, alpha, beta);
                        // k + 2 levels are enough for level k to be a difference layer rather than
                        // the residual; at the coarsest k the size limit caps the pyramid, so the
                        // stored value is the remapped image's coarsest Gaussian level.
                        var rl = laplacian_pyramid(rr, kernel, k + 2);

                        rr.Dispose();

                        *pC++ = *(float*)rl[k].GetBuffer(x, y);

                        rl.ForEach(layer => layer.Dispose());
                    }
                });
            }

            return reconstruct_laplacian_pyramid(lp, kernel);
        }

        /// <summary>
        /// Same algorithm as lapfilter_core_color, run on a single thread.
        /// </summary>
        public static unsafe IppImage lapfilter_core_gray(IppImage I, float sigma_r, float alpha, float beta)
        {

            var gp = gaussian_pyramid(I, kernel);
            var lp = create_pyramid(I.Width, I.Height, I.Format);

            for (int k = 0; k < lp.Count; ++k)
            {
                var r = gp[k];
                var c = lp[k];

                for (int h = 0; h < r.Height; ++h)
                {
                    float* pR = (float*)r.GetBuffer(0, h);
                    float* pC = (float*)c.GetBuffer(0, h);

                    for (int w = 0; w < r.Width; ++w)
                    {
                        float g0 = *pR++;

                        var rr = r_gray(I, g0, sigma_r, alpha, beta);
                        var rl = laplacian_pyramid(rr, kernel, k + 2);

                        rr.Dispose();

                        *pC++ = *(float*)rl[k].GetBuffer(w, h);

                        rl.ForEach(layer => layer.Dispose());
                    }
                }
            }

            return reconstruct_laplacian_pyramid(lp, kernel);
        }

        /// <summary>
        /// Approximates the exact filter by remapping the image only at samples evenly spaced
        /// intensities from gStart to gEnd, building one full Laplacian pyramid per sample. Each
        /// output coefficient is then linearly interpolated between the sample pyramids nearest to
        /// its Gaussian value g0. All samples' pyramids stay in memory until reconstruction ends.
        /// samples must be at least 2 for the spacing value[1] - value[0] and the division by
        /// samples - 1; LocalLaplacianFilter only passes 3 or more.
        /// </summary>
        public static unsafe IppImage fast_lapfilter_core_gray(IppImage I, float sigma_r, float alpha, float beta, int samples, float gStart = 0.0f, float gEnd = 1.0f)
        {
            int levels = int.MaxValue; 

            float[] value = new float[samples];

            for (int i = 0; i < samples; ++i)
            {
                // Example: samples = 5, gStart = 0, gEnd = 1 gives 0, 0.25, 0.5, 0.75, 1.
                value[i] = gStart + (gEnd-gStart) * i / (samples - 1);
            }

            // Gaussian pyramid of image
            var gp = gaussian_pyramid(I, kernel, levels);

            // rlps[n][k] is level k of the remapped pyramid for sample value[n]; every remapped
            // image has I's size, so its levels match gp's sizes.
            List<List<IppImage>> rlps = new List<List<IppImage>>(samples);

            for (int i = 0; i < samples; ++i)
            {
                float g0 = value[i];

                var rr = r_gray(I, g0, sigma_r, alpha, beta);
                var rl = laplacian_pyramid(rr, kernel, levels);

                rr.Dispose();

                rlps.Add(rl);
            }

            var lp = create_pyramid(I.Width, I.Height, I.Format, levels);

            // Each level is filled independently, reading only gp and the precomputed sample
            // pyramids.
            for (int k = lp.Count - 1; k >= 0; --k)
            {
                var r = gp[k];
                var c = lp[k];

                Parallel.For(0, r.Height, y =>
                {
                    var pR = (float*)r.GetBuffer(0, y);
                    var pC = (float*)c.GetBuffer(0, y);

                    for (int x = 0; x < r.Width; ++x)
                    {
                        float g0 = *pR++;
                        // Only samples within one sample spacing of g0 contribute, clamped to the
                        // sampled range; for example, with samples = 5 over 0..1 and g0 = 0.5 the
                        // window is [0.25, 0.75].
                        float g0m = Math.Max(
                            g0 - (value[1] - value[0]),
                            value[0]);
                        float g0M = Math.Min(
                            g0 + (value[1] - value[0]),
                            value[samples-1]);

                        float sum = 0.0f;
                        // coeff stays 1, so each contribution is just the weight times the sample
                        // coefficient.
                        float coeff = 1.0f;

                        // Linear interpolation or direct interpolation (no weighting)
                        for (int n = 0; n < samples; ++n)
                        {
                            // The bounds are inclusive; a sample exactly one spacing from g0 gets
                            // weight 0.
                            if (value[n] >= g0m && value[n] <= g0M)
                            {
                                // Tent weight: 1 at g0, falling linearly to 0 one spacing away.
                                // Example: spacing 0.25 and g0 = 0.6 select 0.5 with weight 0.6
                                // and 0.75 with weight 0.4. Weights are not renormalised, so for
                                // g0 outside [gStart, gEnd] they add up to less than 1; g0 = -0.1
                                // gives only 0.6 on value[0].
                                float w = 1.0f-Math.Abs(value[n] - g0) / (value[1] - value[0]);
                                sum += w * coeff *
                                       (*(float*)rlps[n][k].GetBuffer(x, y));
                            }
                        }

                        *pC++ = sum;
                    }
                });
            }

            var result = reconstruct_laplacian_pyramid(lp, kernel);

            // lp holds copied values, so the sample pyramids are no longer needed once the result
            // exists and are disposed.
            rlps.ForEach(pyr => pyr.ForEach(layer => layer.Dispose()));

            return result;
        }


        /// <summary>
        /// sigma_r is the distance from g0 that separates detail from edge remapping, alpha below 1
        /// enlarges small differences, and beta scales the range beyond sigma_r. fastLLF of 3 or
        /// more selects the sampled approximation with that many samples; anything lower runs the
        /// exact per-pixel filter.
        /// </summary>
        public static IppImage LocalLaplacianFilter(IppImage I, float sigma_r, float alpha, float beta,
            ColorRemapping colorRemapping, Domain domain, int fastLLF = 0)
        {

            if (domain == Domain.Log)
            {
                // In the log domain distances are differences of logs, so the threshold is
                // converted too; sigma_r must then be positive for Math.Log to give a finite
                // value.
                sigma_r = (float)Math.Log(sigma_r);
            }

            IppImage Iluminance = null;
            IppImage Iratio = null;
            IppImage Ifinal = null;

            if (colorRemapping != ColorRemapping.Std)
            {
                Iluminance = luminance(I);
                Iratio = ratio(I, Iluminance, 0.000001f);
                I = Iluminance;
            }

            // With alpha and beta both 1 the remapping in r_gray is the identity, since
            // detail_curve(a, 1, c) is a and edge_curve(a, 1) is a, so filtering is skipped.
            if (alpha.IsOne() && beta.IsOne())
            {
                Ifinal = I;
            }
            else
            {

                // Defaults that serve as the fast path's sample range outside the log domain,
                // covering intensities 0..1.
                float minlog = 0.0f;
                float maxlog = 1.0f;

                if (domain == Domain.Log)
                {
                    // minlog and maxlog set the sample range of the fast path; outside the log
                    // domain the default 0..1 range is used.
                    I = to_log(I, 0.000001f, out minlog, out maxlog);
                }

                if (colorRemapping == ColorRemapping.Std)
                {
                    // Std mode filters each colour channel on its own through per_channel, which
                    // also takes one-channel input directly.
                    if (fastLLF >= 3)
                        Ifinal = per_channel(I, J => fast_lapfilter_core_gray(J, sigma_r, alpha, beta, fastLLF, minlog, maxlog));
                    else
                        Ifinal = per_channel(I, J => lapfilter_core_color(J, sigma_r, alpha, beta));

                }
                else
                {
                    if (fastLLF >= 3)
                    {
                        Ifinal = fast_lapfilter_core_gray(I, sigma_r, alpha, beta, fastLLF, minlog, maxlog);
                    }
                    else
                    {
                        Ifinal = lapfilter_core_gray(I, sigma_r, alpha, beta);
                    }

                }

                if (domain == Domain.Log)
                {
                    // Back to linear values with the same eps that to_log used.
                    Ifinal = from_log(Ifinal, 0.000001f);
                }
            }

            // In the log domain with beta <= 1, the result's intensity range is normalised by a
            // percentile-based power curve before the final clipping.
            if (domain == Domain.Log && beta <= 1.0)
            {

                // maxi is the target ratio between the bright and dark percentiles, and mini the
                // fraction of pixels ignored at each end.
                float maxi = 100;
                float mini = 0.005f;

                // Get luminance from Ifinal and check beta parameter
                IppImage Iluminance2;

                // Percentiles are taken on luminance, computed from the result when it has three
                // channels.
                if (Ifinal.Format != IppFormat.ippFormat_32f_C1)
                {
                    Iluminance2 = luminance(Ifinal);
                }
                else
                {
                    Iluminance2 = Ifinal;
                }


                {
                    IppImage lum = Iluminance2;

                    int size = lum.Width * lum.Height;

                    // Inside this block luminance and ratio name local variables that hide the
                    // methods of the same names.
                    float[] luminance = new float[size];

                    unsafe
                    {
                        int i = 0;

                        for (int y = 0; y < lum.Height; ++y)
                        {
                            // Each row contributes Width floats, so the array holds exactly Width
                            // * Height samples.
                            float* p = (float*)lum.FastGetBuffer(y);
                            int x = 0;

                            while (x < lum.Width)
                            {
                                luminance[i++] = *p++;
                                ++x;
                            }
                        }
                    }

                    System.Array.Sort(luminance);

                    // Example: 1000 pixels give indexes 4 and 994 of the sorted values, the 0.5%
                    // and 99.5% points; the dark point is kept at least 0.000001 so the ratio
                    // stays finite.
                    float mini2 = Math.Max(luminance[(int)((size - 1) * mini)], 0.000001f);
                    float maxi2 = luminance[(int)((size - 1) * (1.0f - mini))];

                    float ratio = maxi2 / mini2;

                    // Chosen so that after dividing by maxi2 and raising to beta2 the dark point
                    // lands at 1 / maxi. Example: mini2 = 0.01 and maxi2 = 10 give ratio 1000 and
                    // beta2 = 2/3; 0.001 to the power 2/3 is 0.01, a 100:1 range.
                    double beta2 = Math.Log(maxi) / Math.Log(ratio);

                    Ifinal = mulc(Ifinal, 1.0f / maxi2);

                    // Negatives are cleared first because Math.Pow of a negative base with a
                    // fractional exponent returns NaN.
                    Ifinal = pow(max(Ifinal, 0.0f), (float)beta2);
                }
            }

            // Only Lum puts colour back, by multiplying the filtered luminance by the stored
            // ratios; other non-Std modes return the one-channel result.
            if (colorRemapping == ColorRemapping.Lum)
            {
                Ifinal = reintroduce_color(Ifinal, Iratio);

                Iratio.Dispose();
            }

            if (beta <= 1.0)
            {
                // Beta.FinalValue is < 1, that means it's clipped!
                Ifinal = saturate(Ifinal, 0.0f, 1.0f);
            }
            else
            {
                Ifinal = max(Ifinal, 0.0f);
            }

            return Ifinal;
        }

        /// <summary>
        /// Remaps a three-channel image around g0 with the same per-value rule as r_gray, applied
        /// to each channel in turn.
        /// </summary>
        public static unsafe IppImage r_color(IppImage I, float g0, float sigma_r, float alpha, float beta)
        {
            IppImage Ir = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C3, I.BorderInMem);

            Int32Rect r = I.BoundsWithBorder;

            for (int h = 0; h < r.Height; ++h)
            {
                float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                float* pIr = (float*)Ir.GetBuffer(r.X, r.Y + h);

                for (int w = 0; w < r.Width; ++w)
                {
                    for (int i = 0; i < 3; ++i)
                    {
                        float d = *pI++ - g0;
                        float dabs = Math.Abs(d);
                        int dsign = Math.Sign(d);

                        float value11 = g0 + (dsign * sigma_r * detail_curve(dabs / sigma_r, alpha, sigma_r));
                        float value12 = g0 + (dsign * (edge_curve(dabs - sigma_r, beta) + sigma_r));

                        *pIr++ = dabs <= sigma_r ? value11 : value12;
                    }
                }
            }

            return Ir;
        }

        /// <summary>
        /// Remapping function of the filter: values within sigma_r of g0 pass through detail_curve
        /// on the normalised distance, values farther away keep the sigma_r step and have only the
        /// remainder scaled by edge_curve. Both branches give g0 plus or minus sigma_r at distance
        /// sigma_r, since detail_curve(1, b, c) is 1, so the mapping is continuous.
        /// </summary>
        public static unsafe IppImage r_gray(IppImage I, float g0, float sigma_r, float alpha, float beta)
        {
            IppImage Ir = new IppImage(I.Width, I.Height, IppFormat.ippFormat_32f_C1, I.BorderInMem);

            Int32Rect r = I.BoundsWithBorder;

            for (int h = 0; h < r.Height; ++h)
            {
                float* pI = (float*)I.GetBuffer(r.X, r.Y + h);
                float* pIr = (float*)Ir.GetBuffer(r.X, r.Y + h);

                for (int w = 0; w < r.Width; ++w)
                {
                    float d = *pI++ - g0;
                    float dabs = Math.Abs(d);
                    // Math.Sign gives 0 when the pixel equals g0, so such a pixel maps to g0
                    // exactly.
                    int dsign = Math.Sign(d);

                    float value11 = g0 + (dsign * sigma_r * detail_curve(dabs / sigma_r, alpha, sigma_r));
                    // Example: g0 = 0.5, sigma_r = 0.1, beta = 0.5 and pixel 0.9: the distance 0.4
                    // exceeds sigma_r, giving 0.5 + 0.5 * 0.3 + 0.1 = 0.75.
                    float value12 = g0 + (dsign * (edge_curve(dabs - sigma_r, beta) + sigma_r));

                    *pIr++ = dabs <= sigma_r ? value11 : value12;
                }
            }

            return Ir;
        }

        /// <summary>
        /// Scalar tone curve around g. Beyond 2 * sigma on either side it is a straight line of
        /// slope shadows above g or highlights below g. Inside, a quadratic blend starts at g with
        /// slope 1 and reaches the outer line at 2 * sigma with matching value and slope, so the
        /// curve has no kinks. Example at dx = 2 * sigma: both branches give g + sigma + shadows *
        /// sigma.
        /// </summary>
        public static double curve_scalar(double x, double g, double sigma, double shadows, double highlights, double clarity)
        {
            double dx = x - g;

            double y;

            if (dx > 2.0 * sigma)
            {
                y = g + sigma + shadows * (dx - sigma);
            }
            else if (dx < -2.0 * sigma)
            {
                y = g - sigma + highlights * (dx + sigma);
            }
            else if (dx > 0.0)
            {
                // a runs from 0 at g to 1 at 2 * sigma; b = 1 - a and c = a * a are the quadratic
                // blend weights.
                double a = Math.Clamp(dx / (2.0 * sigma), 0, 1);

                double c = a * a;
                double b = 1.0 - a;

                y = g + sigma * 2.0 * b * a + c * (sigma + sigma * shadows);
            }
            else
            {
                double a = Math.Clamp(-dx / (2.0 * sigma), 0, 1);

                double c = a * a;
                double b = 1.0 - a;

                y = g - sigma * 2.0 * b * a + c * (-sigma - sigma * highlights);
            }

            // Clarity adds clarity * dx under a Gaussian window that fades with distance from g;
            // at dx = sigma / 3 the window factor is exp(-0.5), about 0.61.
            y += clarity * dx * Math.Exp(-(dx * dx) / (2.0 * sigma * sigma / 9.0));	// ~sigma/3

            return y;
        }
    }
}
