/*
 * Blurs a 32-bit float RGB or RGBA image with a kernel built from one or two complex Gaussian
 * components, optionally weighted per pixel by a blur mask. The constructor calls GenerateKernels,
 * which point-samples or Simpson-integrates each 1-D complex kernel and normalises the set so that
 * its weighted two-dimensional response sums to one. It then packs the centre and right-hand taps
 * into a small IPP image and flattens the complex weights. CopyPixelsCore fetches the requested
 * rectangle with a border as wide as that kernel image, optionally lifts bright pixels, and passes
 * image, kernel, weights, mask and radius scale to an IPP CircularDof routine chosen by component
 * count, mask presence and alpha. Two-component kernel sets are cached per radius in a static
 * dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

#nullable disable
namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class TiltShiftedBitmap : MaskedBitmapEx
    {
        /// <summary>
        /// Stretches the kernel's normalised domain: taps run from 0 to 1.1 instead of 0 to 1, and
        /// the constructor enlarges the requested radius by the same factor.
        /// </summary>
        public const double TransitionBandwidth = 1.1;

        /// <summary>
        /// Set to hdr * 0.2. Zero disables the highlight boost in CopyPixelsCore.
        /// </summary>
        private float hdrBoost = 0f;

        private IppImage kernelImage;

        /// <summary>
        /// Flattened complex weights, laid out as real0, imag0, real1, imag1.
        /// </summary>
        private float[] kernelWeights;

        /// <summary>
        /// Ratio of the enlarged requested radius to the integer kernel radius, at most 1, so the
        /// native routine can shrink the sampled kernel to the exact radius.
        /// </summary>
        private float radiusScale;

        /// <summary>
        /// Keyed by kernel radius only, and filled only for two-component sets. Callers receive the
        /// cached arrays themselves.
        /// </summary>
        private static Dictionary<int, float2[][]> kernelCache;

        private int componentCountValue;

        protected TiltShiftedBitmap()
        {
        }

        /// <summary>
        /// Samples exp(x^2 * w) as a complex value at k evenly spaced points on [a, b].
        /// Returns a float3 array of size k holding (x, real, imaginary).
        /// </summary>
        private static float3[] SampleComplexGaussian(double a, double b, int k, float2 w)
        {
            var results = new float3[k];
            // The spacing h divides by k - 1, so k must be at least 2.
            var inc = (b - a) / (k - 1);
            for (int i = 0; i < k; i++)
            {
                var t = a + i * inc;
                var r = t * t;
                var zr = System.Math.Cos(r * w.X) * System.Math.Exp(r * w.Y);
                var zi = System.Math.Sin(r * w.X) * System.Math.Exp(r * w.Y);
                results[i] = new float3((float)t, (float)zr, (float)zi);
            }

            return results;
        }

        /// <summary>
        /// Simpson's rule numerical integration of the sampled complex values
        /// </summary>
        private static float2 IntegrateSimpson(float3[] data)
        {
            // The endpoints take weight 1 and the interior points alternate 4, 2, 4, … This is
            // exact Simpson only when the sample count is odd, which GenerateSupersampledKernel
            // ensures.
            float sumX = data[0].Y + data[data.Length - 1].Y;
            float sumY = data[0].Z + data[data.Length - 1].Z;

            for (int i = 1; i < data.Length - 1; i++)
            {
                float factor = i % 2 == 0 ? 2 : 4;
                sumX += factor * data[i].Y;
                sumY += factor * data[i].Z;
            }

            var h = (data[data.Length - 1].X - data[0].X) / (data.Length - 1);
            return new float2(sumX, sumY) * h / 3f;
        }

        private static float2[] GenerateSupersampledKernel(int k, float2 w, int sampleCount)
        {
            int halfKernelSize = (k - 1) / 2;
            // kp is the number of samples per tap, made odd and at least 3 for Simpson. For
            // example, sampleCount 8 with k 5 gives ceil(8/5) = 2, raised to 3.
            int kp = System.Math.Max((int)System.Math.Ceiling((double)sampleCount / k), 2);
            if (kp % 2 == 0)
            {
                kp++;
            }

            int start = -(k / 2);
            float2[] results = new float2[k];

            for (int i = 0; i < k; i++)
            {
                var bx = start - 0.5 + i;
                // Each tap integrates over its own unit-wide cell, mapped into the stretched
                // domain. For k = 5 (halfKernelSize 2), tap 0 spans bx = -2.5..-1.5, which becomes
                // -1.375..-0.825.
                var bx0 = (bx + 0.0) / halfKernelSize * TransitionBandwidth;
                var bx1 = (bx + 1.0) / halfKernelSize * TransitionBandwidth;

                // The integral is not divided by its width. Every cell has the same width, so the
                // later normalisation removes that common factor.
                var result = IntegrateSimpson(SampleComplexGaussian(bx0, bx1, kp, w));

                results[i] = result;
            }

            return results;
        }

        public static float2[][] GenerateKernels(int components, int radius, out float2[] weights, int sampleCount = 1)
        {
            float2[] kernels;

            // Each component has fixed complex exponent parameters and a complex weight. Any count
            // outside 1..5 throws before the cache is read, so weights is always assigned.
            if (components == 1)
            {
                kernels = new[] { new float2(1.624835f, -0.862325f) };
                weights = new float2[] { new float2(0.767583f, 1.862321f) };
            }
            else if (components == 2)
            {
                kernels = new[] { new float2(5.268909f, -0.886528f), new float2(1.558213f, -1.960518f) };
                weights = new float2[] { new float2(0.4112590f, -0.548794f), new float2(0.513282f, 4.56111f) };
            }
            else if (components == 3)
            {
                kernels = new[] { new float2(5.043495f, -2.17649f), new float2(9.027613f, -1.019306f), new float2(1.597273f, -2.81511f) };
                weights = new float2[] { new float2(1.621035f, -2.105439f), new float2(-0.28086f, -0.162882f), new float2(-.366471f, 10.300301f) };
            }
            else if (components == 4)
            {
                kernels = new[] { new float2(1.553635f, -4.338459f), new float2(4.693183f, -3.839993f), new float2(8.178137f, -2.791880f), new float2(12.328289f, -1.342190f) };
                weights = new float2[] { new float2(-5.767909f, 46.1644f), new float2(9.795391f, -15.227561f), new float2(-3.048324f, 0.302959f), new float2(0.010001f, 0.244650f) };
            }
            else if (components == 5)
            {
                kernels = new[] { new float2(1.685979f, -4.892608f), new float2(4.998496f, -4.711870f), new float2(8.244168f, -4.052795f), new float2(11.900859f, -2.929212f), new float2(16.116383f, -1.512961f) };
                weights = new float2[] { new float2(-22.356787f, 85.912460f), new float2(35.918938f, -28.875618f), new float2(-13.212253f, -1.57842800f), new float2(0.507991f, 1.816328f), new float2(0.138051f, -0.010000f) };
            }
            else
            {
                throw new ArgumentOutOfRangeException(nameof(components));
            }

            // The cache check comes after weights is set, because the out parameter must be filled
            // even when a cached set is returned.
            if (components == 2 && kernelCache.TryGetValue(radius, out float2[][] kernelSet))
            {
                return kernelSet;
            }

            // Kernels have 2·radius + 1 taps, centred on index radius.
            int kz = radius * 2 + 1;
            kernelSet = new float2[components][];
            for (int i = 0; i < components; i++)
            {
                float2 kernelParams = kernels[i];

                if (sampleCount > 1)
                {
                    kernelSet[i] = GenerateSupersampledKernel(kz, kernelParams, sampleCount);
                    continue;
                }

                kernelSet[i] = new float2[kz];
                kernelSet[i][radius] = new float2(1f, 0f);
                for (int j = 0; j <= radius; j++)
                {
                    // Plain sampling evaluates exp(x²·(X + iY)) at x = j/radius·1.1 and mirrors
                    // it. The centre becomes (1, 0) at j = 0.
                    var x = j / (double)radius;
                    x *= TransitionBandwidth;

                    var xx = x * x;
                    var zr = System.Math.Cos(xx * kernelParams.X) * System.Math.Exp(xx * kernelParams.Y);
                    var zi = System.Math.Sin(xx * kernelParams.X) * System.Math.Exp(xx * kernelParams.Y);

                    kernelSet[i][radius + j] = kernelSet[i][radius - j] = new float2((float)zr, (float)zi);
                }
            }

            // d is the total of the 2-D kernel formed as the outer product of each 1-D kernel with
            // itself, with each product's real part weighted by weight.X and its imaginary part by
            // weight.Y, summed over components. This is the response to a constant image.
            double d = 0.0;
            for (int k = 0; k < components; k++)
            {
                var weight = weights[k];
                foreach (float2 left in kernelSet[k])
                {
                    foreach (float2 right in kernelSet[k])
                    {
                        d = d + weight.X * (left.X * right.X - left.Y * right.Y) + weight.Y * (left.X * right.Y + left.Y * right.X);
                    }
                }
            }

            // Scaling each 1-D kernel by 1/√d scales every 2-D product by 1/d, so the weighted
            // response to a constant image becomes 1 and flat areas keep their brightness.
            float norm = 1f / (float)System.Math.Sqrt(d);
            for (int l = 0; l < components; l++)
            {
                for (int m = 0; m < kz; m++)
                {
                    kernelSet[l][m] *= norm;
                }
            }

            if (components == 2)
            {
                kernelCache.Add(radius, kernelSet);
            }

            return kernelSet;
        }

        public unsafe TiltShiftedBitmap(BitmapSource source, double radius, double hdr = 0, int componentCount = 2, int sampleCount = 1)
            : base(source)
        {
            componentCountValue = componentCount;
            // The radius grows by the same 1.1 stretch as the kernel domain before any check. For
            // example, 10 becomes 11 and gives kernelRadius 11, while 3.2 becomes 3.52, giving
            // kernelRadius 4 and radiusScale 0.88.
            radius *= TransitionBandwidth;
            // Only four-float-per-pixel formats are accepted. CopyPixelsCore steps four floats per
            // pixel.
            if (source.Format != PixelFormats.Rgb128Float && source.Format != PixelFormats.Rgba128Float)
            {
                throw new NotSupportedException("source.Format");
            }

            if (radius == 0)
            {
                throw new ArgumentOutOfRangeException("radius must be greater than 0");
            }

            // GenerateKernels supports up to five components, but this constructor allows at most
            // two, matching the C2/C4 kernel image layout.
            if (componentCount > 2)
            {
                throw new ArgumentOutOfRangeException(nameof(componentCount));
            }

            hdrBoost = (float)(hdr * 0.2);
            int kernelRadius = (int)System.Math.Ceiling(radius);
            // The radius has a floor of 2, so very small radii still get a five-tap kernel, and
            // radiusScale then falls below 1.
            kernelRadius = System.Math.Max(kernelRadius, 2);

            float2[][] kernels = GenerateKernels(componentCount, kernelRadius, out var weights, sampleCount);
            var kernelSize = new Int32Size(kernelRadius + 1, 1);
            // Each kernel pixel holds one complex tap per component: two floats for one component,
            // four for two.
            IppFormat format = ((componentCountValue == 1) ? IppFormat.ippFormat_32f_C2 : IppFormat.ippFormat_32f_C4);
            kernelImage = new IppImage(kernelSize.Width, kernelSize.Height, format, default(Int32Thickness), true, "1");
            float2* tapPointer = (float2*)(void*)kernelImage.Buffer;
            // Only the centre and right half are stored, since the kernel is symmetric. The native
            // routine gets the last tap index, kernelImage.Width - 1, as its radius.
            for (int i = 0; i <= kernelRadius; i++)
            {
                for (int j = 0; j < componentCount; j++)
                {
                    *(tapPointer++) = kernels[j][kernelRadius + i];
                }
            }

            kernelWeights = new float[2 * componentCount];
            for (int k = 0; k < componentCount; k++)
            {
                kernelWeights[k * 2] = weights[k].X;
                kernelWeights[k * 2 + 1] = weights[k].Y;
            }

            radiusScale = (float)(radius / (double)kernelRadius);
        }

        /// <summary>
        /// Equal to kernelRadius + 1, so the fetched border covers every tap reach.
        /// </summary>
        public override int DesiredBorder => kernelImage.Width;

        protected unsafe override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            int border = DesiredBorder;
            // With no mask border, the base pixels pass through unblurred. A null mask returned
            // with success means uniform blur.
            if (!TryGetMaskBorder(sourceRect, MaskSemantic.Blur, border, out IppImage mask, out var alpha, IppiBorderType.ippBorderRepl, 0f))
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
                return;
            }

            IppImage image = IppImage.Create(Source, sourceRect, (Int32Thickness)border);
            if (mask != null)
            {
                if (hdrBoost > 0f)
                {
                    // The boost runs over the border too, so bright pixels just outside the
                    // rectangle still bleed into it.
                    for (int i = 0 - border; i < sourceRect.Height + border; i++)
                    {
                        float* pixel = (float*)(void*)image[0 - border, i];
                        float* maskPixel = (float*)(void*)mask[0 - border, i];
                        for (int j = 0 - border; j < sourceRect.Width + border; j++)
                        {
                            // Rec. 709 luminance scaled by 1.8, cubed so highlights dominate. For
                            // hdr 1 (boost 0.2), white (1, 1, 1) gives L = 1.8 and gain = 1 + 0.2
                            // · 5.832 ≈ 2.17. The mask is one float per pixel and scales that
                            // extra gain.
                            float luminance = (*pixel * 0.2126f + pixel[1] * 0.7152f + pixel[2] * 0.0722f) * 1.8f;
                            float gain = (1f + *(maskPixel++) * hdrBoost * luminance * luminance * luminance);
                            *pixel *= gain;
                            pixel[1] *= gain;
                            pixel[2] *= gain;
                            pixel += 4;
                        }
                    }
                }
            }
            else if (hdrBoost > 0f)
            {
                for (int k = 0 - border; k < sourceRect.Height + border; k++)
                {
                    float* pixel = (float*)(void*)image[0 - border, k];
                    for (int l = 0 - border; l < sourceRect.Width + border; l++)
                    {
                        float luminance = (*pixel * 0.2126f + pixel[1] * 0.7152f + pixel[2] * 0.0722f) * 1.8f;
                        float gain = (1f + hdrBoost * luminance * luminance * luminance);
                        *pixel *= gain;
                        pixel[1] *= gain;
                        pixel[2] *= gain;
                        pixel += 4;
                    }
                }
            }

            bool hasAlpha = Format.HasAlpha();
            if (componentCountValue == 1)
            {
                if (mask != null)
                {
                    // The one-component routines all use AC4, which leaves alpha out of the blur
                    // whatever the format.
                    IPP.CircularDof1C_32f_AC4MR((nint)image, image.Stride, buffer, stride, image.Bounds, (nint)kernelImage, kernelImage.Width - 1, kernelWeights, (nint)mask, mask.Stride, radiusScale);
                    mask.Dispose();
                }
                else
                {
                    IPP.CircularDof1C_32f_AC4R((nint)image, image.Stride, buffer, stride, image.Bounds, (nint)kernelImage, kernelImage.Width - 1, kernelWeights, radiusScale);
                }
            }
            else if (mask != null)
            {
                // With two components, a format with alpha uses C4, so alpha is blurred too.
                // Otherwise AC4 skips the fourth channel.
                if (hasAlpha)
                {
                    IPP.CircularDof2C_32f_C4MR((nint)image, image.Stride, buffer, stride, image.Bounds, (nint)kernelImage, kernelImage.Width - 1, kernelWeights, (nint)mask, mask.Stride, radiusScale);
                }
                else
                {
                    IPP.CircularDof2C_32f_AC4MR((nint)image, image.Stride, buffer, stride, image.Bounds, (nint)kernelImage, kernelImage.Width - 1, kernelWeights, (nint)mask, mask.Stride, radiusScale);
                }

                mask.Dispose();
            }
            else if (hasAlpha)
            {
                IPP.CircularDof2C_32f_C4R((nint)image, image.Stride, buffer, stride, image.Bounds, (nint)kernelImage, kernelImage.Width - 1, kernelWeights, radiusScale);
            }
            else
            {
                IPP.CircularDof2C_32f_AC4R((nint)image, image.Stride, buffer, stride, image.Bounds, (nint)kernelImage, kernelImage.Width - 1, kernelWeights, radiusScale);
            }

            image.Dispose();
        }

        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            // Reports the whole rectangle as a blur region only when a mask helper exists and its
            // blur mask is not an identity over this rectangle. Otherwise the list is empty.
            List<LocalAdjustment> adjs = new List<LocalAdjustment>();

            if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
            {
                adjs.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Blur });
            }

            return adjs;
        }

        static TiltShiftedBitmap()
        {
            // Creates the kernel cache before any kernel generation, whether static or from the
            // constructor.
            kernelCache = new Dictionary<int, float2[][]>();
        }

    }
}
