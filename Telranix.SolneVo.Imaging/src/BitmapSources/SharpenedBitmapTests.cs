/*
 * Mask-aware sharpening stage with single-channel float helpers: a Gaussian blur, a difference of
 * Gaussians built from two blurs, a smoothing pass through an 8-bit copy, and a hand-written
 * bilateral filter. The bilateral filter takes its per-pixel edge response from the difference of
 * Gaussians, and that response both shifts the colour distance and sets how narrow the range
 * weighting is. Each helper returns a newly allocated IppImage the size of its source.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class SharpenedBitmapTests : MaskedBitmapEx
    {
        private float _radius;
        private float _reduceNoise;
        private float _amount;
        private float _detail;
        private float _masking;
        private SharpenMethod _method;
        private float _removeNoiseRadius = 8;

        protected SharpenedBitmapTests()
        {
        }

        public float RemoveNoiseRadius
        {
            get { return _removeNoiseRadius; }
            set { _removeNoiseRadius = value; }
        }

        public SharpenedBitmapTests(System.Windows.Media.Imaging.BitmapSource source, double amount, double radius, double reduceNoise, double detail, double masking, SharpenMethod method)
            : base(source)
        {
            // Amount is stored offset by one, so 1 is kept as 0 and 1.5 as 0.5.
            _amount = (float)amount - 1;
            _radius = (float)radius;
            _reduceNoise = (float)reduceNoise;
            _detail = (float)detail;
            _masking = (float)masking;
            _method = method;
            // With no noise reduction, the noise-reducing variant falls back to plain UnsharpMask.
            if (_method == SharpenMethod.UnsharpMask6 && reduceNoise == 0)
                _method = SharpenMethod.UnsharpMask; //6 is with noise reduction
        }

        /// <summary>
        /// The radius is rounded up and one pixel added, so 2.3 gives 4 and 0 gives 1.
        /// </summary>
        public override int DesiredBorder => (int)Math.Ceiling(_radius) + 1;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            int border = DesiredBorder;

            IppImage imageWithBorder;
            float borderScale;

            // Passes the DesiredBorder width and a replicate border type for the sharpness
            // semantic; the image and its scale come back through out parameters.
            TryGetMaskBorder(sourceRect, MaskSemantic.Sharpness, border, out imageWithBorder, out borderScale, IppiBorderType.ippBorderRepl);
        }

        public override System.Collections.Generic.List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            var r = new System.Collections.Generic.List<LocalAdjustment>();
            // A null MaskHelper makes the comparison null rather than false, so the list stays
            // empty; only a mask that is not identity adds one adjustment covering all of
            // sourceRect.
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Sharpness) == false)
            {
                r.Add(new LocalAdjustment
                {
                    Region = sourceRect,
                    Semantics = MaskSemantic.Sharpness
                });
            }
            return r;
        }

        private IppImage BlurImage(IppImage src, float sigma, int kernelSize = 0)
        {
            // The default kernel spans three sigmas on each side and is odd and at least 3: sigma
            // 0.5 gives 1 + 2·2 = 5, and sigma 0.1 gives 3.
            if (kernelSize == 0)
                kernelSize = Math.Max(3, 1 + 2 * (int)Math.Ceiling(sigma * 3));

            float epsilon = sigma;

            IppImage result = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

            IPP.FilterGaussianBorder_32f_C1R((IntPtr)src, src.Stride, (IntPtr)result, result.Stride, src.BoundsWithBorder, epsilon, kernelSize, IppiBorderType.ippBorderRepl, 0f);
            return result;
        }

        private IppImage ApplyBilateralFastFilter16u(IppImage src, float sigmaData, float sigmaSmooth)
        {
            IppImage i8u = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1, src.BorderInMem, true, "1");
            IPP.Scale_32f8u_C1R((IntPtr)src, src.Stride, (IntPtr)i8u, i8u.Stride, src.BoundsWithBorder, 0f, 1f);

            IppImage result = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

            CV.FastGlobalSmootherFilter_32f_C1R((IntPtr)i8u, i8u.Stride, 1, (IntPtr)src, src.Stride, (IntPtr)result, result.Stride, src.BoundsWithBorder, sigmaData, sigmaSmooth * 255, 0.25, 3);
            i8u.Dispose();

            return result;
        }

        /// <summary>
        /// with sigmas 1 and 2, takes the gaussian blur of sigma 1 and subtracts 
        /// the blur of sigma 2, so it gives you the details of a certain size
        /// </summary>
        private IppImage DoGImage(IppImage image, float sigma, float sigmaRatio = 2)
        {
            IppImage result = BlurImage(image, sigma, 9);
            IppImage blur2 = BlurImage(image, sigma / sigmaRatio, 9);
            // The in-place subtract leaves the narrower blur minus the wider one in blur2; for
            // example, sigma 1.5 with ratio 1.6 gives blur(0.9375) − blur(1.5). The wider blur is
            // then freed.
            IPP.Sub_32f_C1IR((IntPtr)result, result.Stride, (IntPtr)blur2, blur2.Stride, blur2.Bounds);
            result.Dispose();
            return blur2;
        }

        private IppImage DoGImage(IppImage image, float sigma, double factor)
        {
            // Always uses a ratio of 1.6 between the two sigmas.
            return DoGImage(image, sigma, 1.6f);
        }

        private unsafe IppImage BilateralFilter(IppImage image, float sigmaData, float sigmaSmooth, float edgeMask)
        {
            IppImage result = new IppImage(image.Width, image.Height, IppFormat.ippFormat_32f_C1, image.BorderInMem, true, "1");

            // The window radius is three spatial sigmas, so sigmaData 1 gives 3, a 7 × 7 window;
            // rows and columns closer than that to the image edge are not written.
            int kernel = (int)Math.Ceiling(sigmaData * 3);
            float kSpace = -1.0f / (2 * sigmaData * sigmaData);
            float kColor = -1.0f / (2 * sigmaSmooth * sigmaSmooth);

            // Edge response from a difference of Gaussians at sigma 1.5, read pixel by pixel
            // alongside the source through eres.
            IppImage edgeElevation =  DoGImage(image, 1.5f, 9d);

            for (int y = kernel; y < image.Height - kernel; y++)
            {
                float* buf = (float*)image.FastGetBuffer(kernel, y);
                float* res = (float*)result.FastGetBuffer(kernel, y);
                float* eres = (float*)edgeElevation.FastGetBuffer(kernel, y);

                for (int x = kernel; x < image.Width - kernel; x++, buf++, res++)
                {
                    float sumWeights = 0;
                    float sumColors = 0;

                    float minColor = *buf;
                    float maxColor = *buf;
                    float avgColor = *buf;

                    for (int dy = -kernel; dy <= kernel; dy++)
                        for (int dx = -kernel; dx <= kernel; dx++)
                        {
                            float pixelColor = *(float*)image.FastGetBuffer(x + dx, y + dy);
                            if (pixelColor < minColor)
                                minColor = pixelColor;
                            else if (pixelColor > maxColor)
                                maxColor = pixelColor;

                            avgColor += pixelColor;
                        }

                    avgColor /= (2 * kernel + 1) * (2 * kernel + 1);

                    float edge = *eres++;
                    float mask = System.Math.Abs(edge) * 2;
                    // Turns |edge| into a bump that is 0 at |edge| 0 and 0.5 and peaks at 1 at
                    // 0.25; for example, |edge| 0.125 gives mask 0.25, then 0.25 · 0.75 · 4 =
                    // 0.75.
                    mask = mask * (1 - mask) * 4;

                    float sigmaSmoothPix = sigmaSmooth * mask;
                    float sigmaSharpPix = sigmaSmooth * (1 - mask);
                    // The range sigma is sigmaSmooth scaled by 1 − mask, so where the mask is high
                    // only neighbours of very close colour get weight.
                    kColor = -1.0f / (2 * sigmaSharpPix * sigmaSharpPix);

                    for (int dy = -kernel; dy <= kernel; dy++)
                        for (int dx = -kernel; dx <= kernel; dx++)
                        {
                            float pixelColor = *(float*)image.FastGetBuffer(x + dx, y + dy);
                            float centerColor = *buf;

                            float distSpace = (float)Math.Sqrt((dx * dx) + (dy * dy));
                            // The colour difference is shifted by the edge response times
                            // edgeMask, and that same offset applies to every neighbour of this
                            // pixel.
                            float distColor = centerColor - pixelColor + edge * edgeMask;

                            float weight = (float)Math.Exp((distColor * distColor) * kColor) * (float)Math.Exp((distSpace * distSpace) * kSpace);

                            sumColors += pixelColor * weight;
                            sumWeights += weight;
                        }


                    sumColors /= sumWeights;

                    *res = sumColors;
                }
            }

            return result;
        }
    }
}
