/*
 * Writes each requested tile as a filtered gray image, with the filter chosen by Filter.
 * CopyPixelsCore reads the tile from Source with a border and can move it to linear or log10 gray.
 * It runs one IPP or OpenCV filter into a second image, reverses the conversion, and expands the
 * gray result into each channel of the output buffer. Properties set before a copy control the
 * spatial and range sigmas, border handling, L0 parameters and iteration counts. Every image
 * created in the call is disposed before it returns.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    using static IppiBorderType;
    using static FilterMode;
    using static FilterType;

    /// <summary>
    /// NoChange and Lab leave the read values as they are; LinearGray converts to linear, and
    /// LogGray then also takes log10.
    /// </summary>
    public enum FilterMode { NoChange, LinearGray, LogGray, Lab }
    public enum FilterType { NoChange, Box, Gaussian, GaussianApprox, Bilateral, GuidedOpenCV, Guided, GuidedSpecial,
      GuidedSpecial2, GuidedNoGuide, L0Smooth, FastGlobalSmoother, RG_GF, RG_GF2, RG_GF3, RG_BF }

    public class TestFilterBitmap : ChainedBitmap
    {
        public TestFilterBitmap(BitmapSource source)
          :base(source) {}


        public FilterMode Mode { get; set; }
        public FilterType Filter { get; set; }
        /// <summary>
        /// Iterations is used only by the rolling-guidance filters; SigmaRange is squared wherever
        /// a guided filter needs an epsilon.
        /// </summary>
        public int Iterations { get; set; } = 5;
        public double SigmaRange { get; set; } = 0.1;
        public double SigmaSpace { get; set; } = 4;
        public IppiBorderType BorderType { get; set; } = ippBorderRepl;
        public double L0Lambda { get; set; } = 0.2;
        public double L0Kappa { get; set; } = 2;

        /// <summary>
        /// Disposes the image being replaced and returns the new one, so repeated passes never keep
        /// more than one result alive.
        /// </summary>
        private static IppImage Replace(IppImage old, IppImage next)
        {
            old.Dispose();
            return next;
        }


        /// <summary>
        /// This override does not call the base copy; the buffer is written only by the final
        /// gray-to-RGB step.
        /// </summary>
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            // The tile is read with this margin so the filters have neighbours at the edges.
            // GuidedSpecial and GuidedSpecial2 reach radius 64, so they get 128.
            int border = Filter == GuidedSpecial || Filter == GuidedSpecial2 ? 128 : (int) Math.Ceiling(SigmaSpace);
            // The rounded sigma is at least 1: SigmaSpace 4 gives 4, and 0.3 gives 1.
            int sigma = Math.Max(1, (int)Math.Round(SigmaSpace));

            // The test covers every named FilterMode value, so only an undefined cast value skips
            // the work and leaves the buffer unwritten.
            if (Mode == FilterMode.NoChange || Mode == LinearGray || Mode == LogGray || Mode == Lab)
            {
                var imgHSV = IppImage.Create(Source, sourceRect, 0, IppFormat.ippFormat_32f_C4);

                // The image is read with the border so that filters see real neighbours at the
                // tile edges.
                var img = IppImage.Create(Source, sourceRect, border);
                // Lab mode keeps the values exactly as read.
                if (Mode != Lab)
                {
                    if (Mode == LinearGray || Mode == LogGray)
                        img.LinearRGB();
                    if (Mode == LogGray)
                        img.LinToLog10(1, 1e-16f);
                }
                // The result image has the same size, format and border as the input so filters
                // can use BoundsWithBorder on both.
                var x = new IppImage(img.Width, img.Height, img.Format, img.BorderInMem);

                

                // The stopwatch covers only the filter switch, not the conversions.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                switch (Filter)
                {
                    // The box size is 2 * sigma + 1 on each side, so sigma 4 gives a 9 by 9 box.
                    case Box:
                        IPP.FilterBoxBorder_32f_C1R(img, img.Stride, x, x.Stride, x.BoundsWithBorder, 
                            new Int32Size(2 * sigma + 1, 2 * sigma + 1), BorderType, 0);
                        break;
                    case Gaussian:
                        // The kernel size is always odd and centered on the pixel.
                        int radius = 2 * GaussianHelper.GetOptimalRadiusInt(SigmaSpace) + 1;
                        IPP.FilterGaussianBorder_32f_C1R(img, img.Stride, x, x.Stride, x.BoundsWithBorder, (float)SigmaSpace,
                            radius, BorderType, 0);
                        break;
                    // Three box passes bounce between x and img, so the result ends in x but img
                    // is overwritten by the middle pass.
                    case GaussianApprox:
                        IPP.FilterBoxBorder_32f_C1R(img, img.Stride, x, x.Stride, x.BoundsWithBorder,
                            new Int32Size(2 * sigma + 1, 2 * sigma + 1), BorderType, 0);
                        IPP.FilterBoxBorder_32f_C1R(x, x.Stride, img, img.Stride, x.BoundsWithBorder,
                            new Int32Size(2 * sigma + 1, 2 * sigma + 1), BorderType, 0);
                        IPP.FilterBoxBorder_32f_C1R(img, img.Stride, x, x.Stride, x.BoundsWithBorder,
                            new Int32Size(2 * sigma + 1, 2 * sigma + 1), BorderType, 0);
                        break;
                    case Bilateral:
                        // The bilateral call takes both sigmas squared, for example SigmaRange 0.1
                        // becomes 0.01.
                        IPP.FilterBilateralBorder_32f_C1R(img, img.Stride, x, x.Stride, x.BoundsWithBorder,
                            GaussianHelper.GetOptimalRadiusInt(SigmaSpace),
                            (float) (SigmaRange * SigmaRange), (float) (SigmaSpace * SigmaSpace), BorderType, 0);
                        break;
                    case GuidedOpenCV:
                        // The input serves as its own guide, with the radius set to the rounded
                        // sigma.
                        CV.GuidedFilter(img, img.Stride, CV.CV_32FC1, img, img.Stride, CV.CV_32FC1, x, x.Stride,
                            CV.CV_32FC1, x.BoundsWithBorder, sigma, SigmaRange* SigmaRange);
                        break;
                    case Guided:
                        // Replace drops the x allocated above in favour of the guided filter
                        // result.
                        x = Replace(x, IppImage.GuidedFilter(img, img, sigma, (float) (SigmaRange* SigmaRange), BorderType, 0));
                        break;
                    case GuidedSpecial:
                        // Four passes at radius 1, 4, 16 and 64, each filtering the previous
                        // result, with fixed epsilons that ignore SigmaRange.
                        x = Replace(x, IppImage.GuidedFilter(img, 1, 0.075f, BorderType, 0));
                        x = Replace(x, IppImage.GuidedFilter(x, 4, 0.050f, BorderType, 0));
                        x = Replace(x, IppImage.GuidedFilter(x, 16, 0.03333f, BorderType, 0));
                        x = Replace(x, IppImage.GuidedFilter(x, 64, 0.02222f, BorderType, 0));
                        break;
                    case GuidedSpecial2:
                        // The epsilon starts at SigmaRange squared and is divided by 1.5 before
                        // each later pass: 0.1 gives 0.01, 0.00667, 0.00444 and 0.00296.
                        float guideEps = (float) (SigmaRange * SigmaRange);
                        x = Replace(x, IppImage.GuidedFilter(img, 1, guideEps, BorderType, 0));
                        guideEps /= 1.5f;
                        x = Replace(x, IppImage.GuidedFilter(x, 4, guideEps, BorderType, 0));
                        guideEps /= 1.5f;
                        x = Replace(x, IppImage.GuidedFilter(x, 16, guideEps, BorderType, 0));
                        guideEps /= 1.5f;
                        x = Replace(x, IppImage.GuidedFilter(x, 64, guideEps, BorderType, 0));
                        break;
                    case GuidedNoGuide:
                        // This overload takes no separate guide image.
                        x = Replace(x, IppImage.GuidedFilter(img, sigma, (float)(SigmaRange * SigmaRange), BorderType, 0));
                        break;
                    case FilterType.RG_GF:
                        {
                            // The first pass filters img by itself, and each later pass takes the
                            // previous x together with img, with radius 3, epsilon 0.01 and
                            // replicated borders fixed; the default Iterations 5 gives five
                            // passes.
                            x = Replace(x, IppImage.GuidedFilter(img, img, 3, 0.01f, IppiBorderType.ippBorderRepl));
                            for (int i = 1; i < Iterations; ++i)
                                x = Replace(x, IppImage.GuidedFilter(x, img, 3, 0.01f, IppiBorderType.ippBorderRepl));
                        }
                        break;
                    case FilterType.RG_GF2:
                        {
                            // Starts from a flat 0.5 image, so Iterations - 1 passes follow; with
                            // Iterations 1 the output stays 0.5 everywhere.
                            x.Set(0.5f);
                            for (int i = 1; i < Iterations; ++i)
                                x = Replace(x, IppImage.GuidedFilter(x, img, sigma, (float) (SigmaRange * SigmaRange), BorderType, 0));
                        }
                        break;
                    case FilterType.RG_GF3:
                        {
                            // Same scheme as RG_GF, but with the rounded sigma, SigmaRange squared
                            // and BorderType taken from the properties.
                            x = Replace(x, IppImage.GuidedFilter(img, img, sigma, (float) (SigmaRange * SigmaRange), BorderType, 0));
                            for (int i = 1; i < Iterations; ++i)
                                x = Replace(x, IppImage.GuidedFilter(x, img, sigma, (float) (SigmaRange * SigmaRange), BorderType, 0));
                        }
                        break;
                    case FilterType.RG_BF:
                        // OpenCV's rolling guidance filter runs Iterations times with both sigmas
                        // passed as they are.
                        CV.RollingGuidanceFilter(img, img.Stride, x, x.Stride, CV.CV_32FC1, x.BoundsWithBorder, -1,
                            SigmaRange, SigmaSpace, Iterations);
                        break;
                    case FilterType.L0Smooth:
                        CV.L0Smooth(img, img.Stride, x, x.Stride, CV.CV_32FC1, x.BoundsWithBorder, L0Lambda, L0Kappa);
                        break;
                    case FilterType.FastGlobalSmoother:
                        {
                            // An 8-bit copy of the input is made for use in the OpenCV call.
                            var imgU8 = new IppImage(img.Width, img.Height, IppFormat.ippFormat_8u_C1, img.BorderInMem);
                            // Values from 0 to 1 are scaled to the 8-bit range.
                            IPP.Scale_32f8u_C1R(img, img.Stride, imgU8, imgU8.Stride, x.BoundsWithBorder, 0, 1);
                            // The range sigma is multiplied by 255 to match that 8-bit scale, so
                            // 0.1 becomes 25.5.
                            CV.FastGlobalSmootherFilter(imgU8, imgU8.Stride, CV.CV_8UC1, img, img.Stride, CV.CV_32FC1, x,
                                x.Stride, CV.CV_32FC1, x.BoundsWithBorder, SigmaSpace, SigmaRange * 255, 0.25);
                            imgU8.Dispose();
                        }
                        break;
                }
                sw.Stop();

                // The conversions are undone in reverse order: log10 back to linear first, then
                // linear to sRGB.
                if (Mode == LogGray)
                {
                    x.Log10ToLin(1, 1e-16f);
                    img.Log10ToLin(1, 1e-16f);
                }
                if (Mode == LinearGray || Mode == LogGray)
                {
                    x.sRGB();
                    img.sRGB();
                }

                // Only x.Bounds, without the border, is written, and the gray value fills each
                // color channel of the buffer.
                IPP.GrayToRGB_32f_C1C4R(x, x.Stride, buffer, stride, x.Bounds, 1);

                // All three per-call images are released here, including the float four-channel
                // copy made at the start.
                x.Dispose();
                img.Dispose();
                imgHSV.Dispose();
            }
            
        }
    }
}
