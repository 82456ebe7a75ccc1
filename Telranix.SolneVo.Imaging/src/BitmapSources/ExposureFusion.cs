/*
 * Fuses several exposures of one scene into one image with the Mertens-style Laplacian-pyramid
 * method, and adds a local-Laplacian detail filter. The flow is: compute a per-pixel quality
 * weight mask for each exposure (QualityMeasure, QualityMeasure2 or QualityMeasureDebug); rescale
 * the masks so they sum to one at every pixel (Normalize); blend the exposures' Laplacian pyramids
 * weighted by Gaussian pyramids of the masks; then collapse the result. The Enfuse entry points
 * first build the exposure stack from a single BitmapSource, and they dispose those inputs after
 * the fusion. All images are float with values around 0..1, and all sources in one call must share
 * the same size.
 */
using System.Windows.Media;
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources {
    /// <summary>Implementation of the 'Exposure Fusion' method</summary>
    public static partial class ExposureFusion {

        /// <summary>
        /// Five-tap smoothing kernel shared by every pyramid build and collapse here; its taps sum
        /// to about 1, so smoothing keeps brightness.
        /// </summary>
        public static float[] Kernel = new[] { 0.06136f, 0.24477f, 0.38774f, 0.24477f, 0.06136f };

        /// <summary>
        /// Applies the detail remapping d·fact·exp(-d²/(2σ²)) with d = I − g0, including the border
        /// margin held in memory. Example: σ = 0.1 turns sigma into -50; a pixel with d = 0.1 gets
        /// 3 · 0.1 · exp(-0.5) ≈ 0.182 when fact = 3.
        /// </summary>
        public unsafe static IppImage Remap(IppImage I, float g0, float fact, float sigma) {
            // Folds the Gaussian constant in once, so the inner loops only multiply by it.
            sigma = -1.0f / (2 * sigma * sigma);

            IppImage Iout = new IppImage(I.Width, I.Height, I.Format, I.BorderInMem, true);
            if (I.Format == IppFormat.ippFormat_32f_C1) {
                // Rows and columns start at negative offsets so that the in-memory border is
                // remapped too; the pyramid filters can then read valid neighbours there.
                for (int y = -Iout.BorderInMem.Top; y < Iout.Height + Iout.BorderInMem.Bottom; y++) {
                    float* pa = (float*)Iout[-Iout.BorderInMem.Left, y];
                    float* pi = (float*)I[-Iout.BorderInMem.Left, y];
                    for (int x = -Iout.BorderInMem.Left; x < Iout.Width + Iout.BorderInMem.Right; x++) {
                        float d = *pi++ - g0;
                        *pa++ = fact * d * (float)System.Math.Exp(d * d * sigma);
                    }
                }
            } else {
                // Any format other than single-channel float is walked as three interleaved floats
                // per pixel, each remapped on its own.
                for (int y = -Iout.BorderInMem.Top; y < Iout.Height + Iout.BorderInMem.Bottom; y++) {
                    float* pa = (float*)Iout[-Iout.BorderInMem.Left, y];
                    float* pi = (float*)I[-Iout.BorderInMem.Left, y];
                    for (int x = -Iout.BorderInMem.Left; x < Iout.Width + Iout.BorderInMem.Right; x++) {
                        float d = *pi++ - g0;
                        *pa++ = fact * d * (float)System.Math.Exp(d * d * sigma);
                        d = *pi++ - g0;
                        *pa++ = fact * d * (float)System.Math.Exp(d * d * sigma);
                        d = *pi++ - g0;
                        *pa++ = fact * d * (float)System.Math.Exp(d * d * sigma);
                    }
                }
            }
            return Iout;
        }

        /// <summary>
        /// Approximates a local Laplacian filter. It takes n intensity levels g0, evenly spaced
        /// from x1 to x2, and remaps the image around each one. It then adds each remapped
        /// Laplacian level into the input's own Laplacian pyramid, weighted by how far the input's
        /// Gaussian level lies from g0. n must be at least 2 for delta to be finite.
        /// </summary>
        public static IppImage FastLocalLaplacianFilter(IppImage I, double x1, double x2, int n, double detail, double sigma, bool is_log) {
            // Example: x1 = 0, x2 = 1, n = 10 gives a delta of about 0.111 and levels 0, 0.111, …,
            // 1.
            double delta = (x2 - x1) / (n - 1);
            double[] g = new double[n];
            for (int i = 0; i < n; i++) {
                g[i] = x1;
                x1 += delta;
            }

            var GaussianPyramid = I.GaussianPyramid(ExposureFusion.Kernel, true);
            // The accumulator starts as the unmodified pyramid, so the remapped contributions are
            // added on top of the original detail.
            var LaplacianPyramid = I.LaplacianPyramid(ExposureFusion.Kernel);
            foreach (var g0 in g) {
                var I_remap = Remap(I, (float)g0, (float)detail, (float)sigma);
                var RemappedLaplacianPyramid = I_remap.LaplacianPyramid(ExposureFusion.Kernel);
                I_remap.Dispose();

                // The Gaussian and remapped pyramids are indexed with the same level count; both
                // are built from images of the same size with the same kernel.
                for (int l = 0; l < GaussianPyramid.Length; l++) {
                    // Builds the per-pixel weight for this level from |G − g0| / delta, passed
                    // through Negative and Saturate.
                    var dt = IppImage.Subtract(GaussianPyramid[l], new[] { (float)g0 });
                    dt.Abs();
                    dt.Divide(new[] { (float)delta });
                    dt.Negative();
                    dt.Saturate();

                    var product = IppImage.Multiply(RemappedLaplacianPyramid[l], dt);
                    LaplacianPyramid[l].Add(product);
                    product.Dispose();

                    dt.Dispose();
                    RemappedLaplacianPyramid[l].Dispose();
                }
            }
            // Only the Gaussian levels are released here; the accumulated Laplacian levels are
            // handed to the collapse.
            for (int l = 0; l < GaussianPyramid.Length; l++) {
                GaussianPyramid[l].Dispose();
            }
            return IppImage.CreateFromLaplacianPyramid(LaplacianPyramid, ExposureFusion.Kernel);
        }

        /// <summary>
        /// A maxLevels of int.MaxValue is the cap handed to the pyramid builder when the caller
        /// sets none.
        /// </summary>
        public static IppImage Enfuse2(IppImage[] inputs, double wellExposednessSigma = 0.2, double boostLocalContrast = 1.0, float beta = 0.0f, int maxLevels = 2147483647) {
            return EnfuseImpl2(inputs, wellExposednessSigma, boostLocalContrast, beta, maxLevels);
        }

        /// <summary>
        /// The masks belong to this method and are disposed after blending; the sources stay owned
        /// by the caller.
        /// </summary>
        public static IppImage EnfuseImpl2(IppImage[] sources, double wellExposednessSigma = 0.2, double boostLocalContrast = 1.0, float beta = 0.0f, int maxLevels = 2147483647) {
            IppImage[] masks = QualityMeasure2(sources, wellExposednessSigma, beta);
            IppImage result = Blend2(sources, masks, boostLocalContrast, maxLevels);
            for (int s = 0; s < masks.Length; s++) {
                masks[s].Dispose();
            }
            return result;
        }

        /// <summary>
        /// Normalize changes the caller's masks in place. Source 0's pyramid fixes the level count,
        /// and every other pyramid is built to match it.
        /// </summary>
        public static IppImage Blend2(IppImage[] sources, IppImage[] masks, double boostLocalContrast = 1.0, int maxLevels = 2147483647) {
            Normalize(masks);

            IppImage[] blendPyramid = sources[0].LaplacianPyramid(Kernel, maxLevels);
            for (int s = 0; s < sources.Length; s++) {
                var maskGaussPyramid = masks[s].GaussianPyramid(Kernel, true, blendPyramid.Length);
                // The first source turns its own pyramid into the weighted accumulator by
                // multiplying each level in place; later sources add Laplacian × mask into it.
                if (s == 0) {
                    for (int l = 0; l < blendPyramid.Length; ++l) {
                        blendPyramid[l].Multiply(maskGaussPyramid[l]);
                        maskGaussPyramid[l].Dispose();
                    }
                } else {
                    var LaplacianPyramid = sources[s].LaplacianPyramid(Kernel, blendPyramid.Length);
                    for (int l = 0; l < blendPyramid.Length; l++) {
                        blendPyramid[l].AddScaled(LaplacianPyramid[l], maskGaussPyramid[l]);
                        LaplacianPyramid[l].Dispose();
                        maskGaussPyramid[l].Dispose();
                    }
                }
            }
            // Collapsing the weighted pyramid gives the fused image.
            return IppImage.CreateFromLaplacianPyramid(blendPyramid, Kernel);
        }

        /// <summary>
        /// Parameters :
        /// wellExposednessSigma (0. to 1.) applies to WellExposedness. Controls how close color needs to be to 50% to have an influence.
        /// beta (0. to 1.) used to remove vertical artifact on the sky
        /// </summary>
        public static IppImage[] QualityMeasure2(IppImage[] sources, double wellExposednessSigma = 0.2, float beta = 0.2f) {
            // With beta ≤ 0, each weight compares pixels with a fixed 0.5; otherwise they are
            // compared with a target pulled toward the average of all sources.
            IppImage[] outs = new IppImage[sources.Length];
            if (beta <= 0) {
                for (int s = 0; s < sources.Length; s++) {
                    IppImage src = sources[s];
                    IppImage gray = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
                    WellExposedness2(src, gray, wellExposednessSigma);
                    outs[s] = gray;
                }
            } else {
                IppImage mean = new IppImage(sources[0].Width, sources[0].Height, IppFormat.ippFormat_32f_C1, isRGB: true);
                for (int s = 0; s < sources.Length; s++) {
                    mean.Add(sources[s]);
                }
                // Example: with 3 sources the summed image is scaled by 1/3 to give the mean.
                mean.Multiply(new[] { 1.0f / sources.Length });

                for (int s = 0; s < sources.Length; s++) {
                    IppImage src = sources[s];
                    IppImage gray = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
                    WellExposedness2(src, gray, mean, beta, wellExposednessSigma);
                    outs[s] = gray;
                }
                mean.Dispose();
            }

            return outs;
        }

        /// <summary>
        /// Give a value of 255. to a pixel that has a value of 127. and gradually decreases to 0. everywhere else
        /// sigma controls how strong you want the middle-gray effect to be.
        /// When beta is not zero, the mean greyscale value 'mean' can be given to the function to avoid artifacts
        /// </summary>
        public unsafe static void WellExposedness2(IppImage gray, IppImage dst, IppImage mean, float beta = 0.5f, double sigma = 0.2) {
            // Example: σ = 0.2 gives a factor of -12.5, so a pixel 0.2 away from its target gets
            // exp(-0.5) ≈ 0.607, and one exactly on target gets 1.
            sigma = -1.0 / (2.0 * sigma * sigma);
            // After the flip, beta is the interpolation weight that goes toward 0.5. An input beta
            // of 0.2 therefore targets a value 80% of the way from the per-pixel mean toward 0.5.
            beta = 1.0f - beta;
            for (int y = 0; y < dst.Height; ++y) {
                float* pgray = (float*)gray[y];
                float* pdst = (float*)dst[y];
                float* pmean = (float*)mean[y];
                for (int x = 0; x < dst.Width; ++x) {
                    double m = System.MathHelper.Lerp(pmean[x], 0.5f, beta);
                    double d = pgray[x] - m;
                    var v = System.Math.Exp(d * d * sigma);
                    pdst[x] = (float)v;
                }
            }
        }

        /// <summary>
        /// Give a value of 255. to a pixel that has a value of 127. and gradually decreases to 0. everywhere else
        /// sigma controls how strong you want the middle-gray effect to be.
        /// </summary>
        public unsafe static void WellExposedness2(IppImage gray, IppImage dst, double sigma = 0.2) {
            // This overload overwrites dst instead of multiplying into it. Example with σ = 0.2: a
            // value of 0.8 gives d = 0.3 and a weight of exp(-1.125) ≈ 0.325.
            sigma = -1.0 / (2.0 * sigma * sigma);
            for (int y = 0; y < dst.Height; ++y) {
                float* pgray = (float*)gray[y];
                float* pdst = (float*)dst[y];
                for (int x = 0; x < dst.Width; ++x) {
                    var d = pgray[x] - 0.5;
                    var v = System.Math.Exp(d * d * sigma);
                    pdst[x] = (float)v;
                }
            }
        }

        /// <summary>
        /// The source buffer BitmapSource source is not pre-multiplied by the exposure before being processed.
        /// Instead the source is directly used and a LutExposureBitmap object is used to multiply exposure when creating IppImage.
        /// </summary>
        public static IppImage Enfuse(BitmapSource source, double minExposure, double maxExposure, int exposureCount, double saturationFactor = 10.0, double wellExposednessSigma = 0.2, bool normalize = false, bool isLog = false) {
            // A single channel gives C1 float inputs; anything else is converted to C3.
            int channelCount = source.Format.ChannelCount();

            IppImage[] inputs = new IppImage[exposureCount];
            for (int e = 0; e < exposureCount; e++) { // do not parallelize here
                // Spreads the exposures evenly between min and max. Example: min -2, max 2, count
                // 5 gives -2, -1, 0, 1, 2. A count of 1 makes t equal to 0/0.
                double t = (double)e / (exposureCount - 1);

                LutExposureBitmap I_e = new LutExposureBitmap(source, MathHelper.Lerp(minExposure, maxExposure, t));
                inputs[e] = IppImage.Create(I_e, default(Int32Rect), default(Int32Thickness), (channelCount == 1 ? IppFormat.ippFormat_32f_C1 : IppFormat.ippFormat_32f_C3));
            }

            IppImage I = EnfuseImpl(inputs, saturationFactor, wellExposednessSigma, normalize, isLog);
            for (int e = 0; e < exposureCount; e++) {
                inputs[e].Dispose();
            }
            return I;
        }

        /// <summary>
        /// Same stack building as Enfuse, but all settings come from options, and each exposure is
        /// saved as a JPEG when a debug folder is set.
        /// </summary>
        public static IppImage EnfuseDebug(BitmapSource source, double minExposure, double maxExposure, int exposureCount, ExposureFusionOptions options) {
            int channelCount = source.Format.ChannelCount();

            IppImage[] inputs = new IppImage[exposureCount];
            for (int e = 0; e < exposureCount; e++) { // do not parallelize here
                double t = (double)e / (exposureCount - 1), exposure = MathHelper.Lerp(minExposure, maxExposure, t);
                LutExposureBitmap I_e = new LutExposureBitmap(source, exposure);
                inputs[e] = IppImage.Create(I_e, default(Int32Rect), default(Int32Thickness), (channelCount == 1 ? IppFormat.ippFormat_32f_C1 : IppFormat.ippFormat_32f_C3));
                if (!string.IsNullOrEmpty(options.DebugFolder)) {
                    // The file name carries the exposure with two decimals, e.g. exp_1.00.jpg.
                    inputs[e].SaveJpeg(System.IO.Path.Combine(options.DebugFolder, $"exp_{exposure:F2}.jpg"));
                }
            }

            IppImage I = EnfuseDebugImpl(inputs, options);
            for (int e = 0; e < exposureCount; e++) {
                inputs[e].Dispose();
            }
            return I;
        }

        public static IppImage EnfuseDebugImpl(IppImage[] sources, ExposureFusionOptions options) {
            IppImage[] masks = QualityMeasureDebug(sources, options);
            IppImage result = BlendDebug(sources, masks, options);
            for (int s = 0; s < masks.Length; s++) {
                masks[s].Dispose();
            }
            return result;
        }

        /// <summary>
        /// Same weighted pyramid blend as Blend2, using options.MaxLevels. It also saves the
        /// normalized masks and writes back percentile bounds into options.
        /// </summary>
        public static IppImage BlendDebug(IppImage[] sources, IppImage[] masks, ExposureFusionOptions options) {
            Normalize(masks);
            if (!string.IsNullOrEmpty(options.DebugFolder)) {
                for (int s = 0; s < masks.Length; s++) {
                    masks[s].SaveJpeg(System.IO.Path.Combine(options.DebugFolder, $"mask_{s}.jpg"));
                }
            }

            IppImage[] blendPyramid = sources[0].LaplacianPyramid(Kernel, options.MaxLevels);
            for (int s = 0; s < sources.Length; s++) {
                var maskGaussPyramid = masks[s].GaussianPyramid(Kernel, true, blendPyramid.Length);
                if (s == 0) {
                    for (int l = 0; l < blendPyramid.Length; ++l) {
                        blendPyramid[l].Multiply(maskGaussPyramid[l]);
                        maskGaussPyramid[l].Dispose();
                    }
                } else {
                    var LaplacianPyramid = sources[s].LaplacianPyramid(Kernel, blendPyramid.Length);
                    for (int l = 0; l < blendPyramid.Length; l++) {
                        blendPyramid[l].AddScaled(LaplacianPyramid[l], maskGaussPyramid[l]);
                        LaplacianPyramid[l].Dispose();
                        maskGaussPyramid[l].Dispose();
                    }
                }
            }
            var result = IppImage.CreateFromLaplacianPyramid(blendPyramid, Kernel);

            // The 0.9% and 99.1% percentiles of the fused result are stored as the normalize range
            // in the options object, a side effect callers can read.
            if (options.Normalize) {
                var minmax = PercentileMinMax(result, result.Stride, result.Size, 0.009f, 0.991f);
                options.NormalizeMinValue = minmax[0];
                options.NormalizeMaxValue = minmax[1];
            }
            return result;
        }

        public static IppImage[] QualityMeasureDebug(IppImage[] sources, ExposureFusionOptions options) {
            IppImage[] outs = new IppImage[sources.Length];
            // With the beta method, well-exposedness needs the mean over all sources, so it is
            // computed in a second pass after every source has added to the mean.
            bool useBeta = options.WellExposednessMethod == WellExposednessMethod.WithBeta;
            // Each source's gray image adds 1/count to the mean; with 4 sources each adds 0.25.
            float beta = 1.0f / outs.Length;

            IppImage mean = null;
            if (useBeta) {
                mean = new IppImage(sources[0].Width, sources[0].Height, IppFormat.ippFormat_32f_C1, isRGB: true);
            }

            for (int s = 0; s < sources.Length; s++) {
                IppImage src = sources[s];
                IppImage gray = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
                if (src.Format == IppFormat.ippFormat_32f_C1) {
                    if (options.ContrastTerm) {
                        Contrast(src, gray);
                    } else {
                        // Filling with 1 makes the later multiplicative terms act on a neutral
                        // base when contrast is off.
                        IPP.Set_32f_C1R(1.0f, gray, gray.Stride, gray.Bounds);
                    }

                    // Single-channel sources apply well-exposedness at once and never add to the
                    // mean, so the second pass skips them.
                    WellExposedness(src, gray, options.WellExposednessSigma);

                } else  // color source
                  {
                    IppImage srcGray = null;
                    // The gray conversion is made only when some later step reads it.
                    if (useBeta || options.ContrastTerm || options.SaturationTerm && options.SaturationFactor > 0.0) {
                        srcGray = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
                        IPP.RGBToGray_32f_C3C1R(src, src.Stride, srcGray, srcGray.Stride, src.Bounds);
                    }

                    if (options.ContrastTerm) {
                        Contrast(srcGray, gray);
                    } else {
                        IPP.Set_32f_C1R(1.0f, gray, gray.Stride, gray.Bounds);
                    }

                    if (options.SaturationTerm && options.SaturationFactor > 0.0) {
                        Saturation(src, srcGray, gray, options.SaturationFactor);
                    }

                    if (useBeta) {
                        mean.AddProduct(srcGray, new[] { beta });
                        srcGray.Dispose();
                    } else {
                        srcGray?.Dispose();
                        // Without beta, the color well-exposedness term is applied at once with no
                        // mean.
                        WellExposednessColorDebug(src, gray, options, null);
                    }
                }
                outs[s] = gray;
            }

            if (useBeta) {
                for (int s = 0; s < sources.Length; s++) {
                    IppImage src = sources[s];
                    IppImage gray = outs[s];
                    if (src.Format != IppFormat.ippFormat_32f_C1) {
                        // color source
                        WellExposednessColorDebug(src, gray, options, mean);
                    }
                    outs[s] = gray;
                }
                mean.Dispose();
            }
            return outs;
        }

        /// <summary>
        /// Normalizes the masks, optionally blends in log10 space, and collapses the weighted
        /// pyramid. In log mode the caller's sources are converted in place.
        /// </summary>
        public static IppImage Blend(IppImage[] sources, IppImage[] masks, bool normalize, bool isLog = false) {
            Normalize(masks);

            if (isLog) {
                for (int i = 0; i < sources.Length; i++) {
                    // Each source is linearized and then put into log10, so that blending mixes
                    // log intensities.
                    sources[i].LinearRGB();
                    sources[i].LinToLog10(1.0f, 1E-16f);
                }
            }

            // No level cap is passed here, unlike Blend2 and BlendDebug.
            IppImage[] blendPyramid = sources[0].LaplacianPyramid(Kernel);
            for (int s = 0; s < sources.Length; s++) {
                var maskGaussPyramid = masks[s].GaussianPyramid(Kernel, true, blendPyramid.Length);
                if (s == 0) {
                    for (int l = 0; l < blendPyramid.Length; ++l) {
                        blendPyramid[l].Multiply(maskGaussPyramid[l]);
                        maskGaussPyramid[l].Dispose();
                    }
                } else {
                    var LaplacianPyramid = sources[s].LaplacianPyramid(Kernel, blendPyramid.Length);
                    for (int l = 0; l < blendPyramid.Length; l++) {
                        blendPyramid[l].AddScaled(LaplacianPyramid[l], maskGaussPyramid[l]);
                        LaplacianPyramid[l].Dispose();
                        maskGaussPyramid[l].Dispose();
                    }
                }
            }
            IppImage triFused = IppImage.CreateFromLaplacianPyramid(blendPyramid, Kernel);

            // Converts the result back from log10 to linear, clamps it with Saturate, and
            // re-encodes it as sRGB.
            if (isLog) {
                float[] minS = new float[3]; float[] maxS = new float[3];
                IPP.MinMax_32f_C3R(triFused, triFused.Stride, triFused.Bounds, minS, maxS);
                triFused.Log10ToLin(1.0f, 1E-16f);
                IPP.MinMax_32f_C3R(triFused, triFused.Stride, triFused.Bounds, minS, maxS);
                IPP.MinMax_32f_C3R(triFused, triFused.Stride, triFused.Bounds, minS, maxS);
                triFused.Saturate();
                triFused.sRGB();
            } else {
                float[] minS = new float[3]; float[] maxS = new float[3];
                IPP.MinMax_32f_C3R(triFused, triFused.Stride, triFused.Bounds, minS, maxS);
                if (normalize) {
                    PercentileMinMax(triFused, triFused.Stride, triFused.Size, 0.009f, 0.991f);
                }
            }

            return triFused;
        }

        /// <summary>
        /// Builds the quality masks, blends the sources with them, and then frees the masks; the
        /// sources remain the caller's.
        /// </summary>
        public static IppImage EnfuseImpl(IppImage[] sources, double saturationFactor = 10.0, double wellExposednessSigma = 0.2, bool normalize = false, bool is_log = false) {
            IppImage[] masks = QualityMeasure(sources, saturationFactor, wellExposednessSigma);
            IppImage result = Blend(sources, masks, normalize, is_log);
            for (int s = 0; s < masks.Length; s++) {
                masks[s].Dispose();
            }
            return result;
        }

        /// <summary>
        /// Measures local contrast by applying a Laplacian filter following by an absolute value.
        /// </summary>
        public static void Contrast(IppImage gray, IppImage dst) {
            // Writes the 3×3 Laplacian response into dst, overwriting it. Edges use replicated
            // border pixels.
            IPP.FilterLaplaceBorder_32f_C1R(gray, gray.Stride, dst, dst.Stride, dst.Bounds, IppiMaskSize.ippMskSize3x3, IppiBorderType.ippBorderRepl, 0.0f);
            IPP.Abs_32f_C1IR(dst, dst.Stride, dst.Bounds);
        }

        /// <summary>
        /// Measures saturation by computing standard deviation within R,G,B channels
        /// </summary>
        public unsafe static void Saturation(IppImage rgb, IppImage gray, IppImage srcDst, double factor = 10.0) {
            // Multiplies into srcDst, so the contrast term must already be there. Example: r, g, b
            // = 0.8, 0.5, 0.2 with gray 0.5 gives sqrt(0.18/3) ≈ 0.245, times 10 = 2.45.
            for (int y = 0; y < rgb.Height; ++y) {
                float* pr = (float*)rgb[y];
                float* pg = (float*)gray[y];
                float* dst = (float*)srcDst[y];
                for (int x = 0; x < rgb.Width; ++x) {
                    // The RGB pointer moves three floats per pixel, while the gray pointer moves
                    // only after the third read.
                    float r = *pr++ - *pg;
                    float g = *pr++ - *pg;
                    float b = *pr++ - *pg++;
                    *dst++ *= (float)(factor * System.Math.Sqrt((r * r + g * g + b * b) / 3.0));
                }
            }
        }

        /// <summary>
        /// Multiplies the weight by a product of three per-channel Gaussians centred on 0.5.
        /// Example with σ = 0.2: channels 0.5, 0.5, 0.9 give 1 · 1 · exp(-2) ≈ 0.135.
        /// </summary>
        public unsafe static void WellExposednessColor(IppImage rgb, IppImage srcDst, double sigma = 0.2) {
            sigma = -1.0 / (2.0 * sigma * sigma);
            for (int y = 0; y < srcDst.Height; ++y) {
                float* pr = (float*)rgb[y];
                float* dst = (float*)srcDst[y];
                for (int x = 0; x < srcDst.Width; ++x) {
                    float r = *pr++ - 0.5f;
                    float g = *pr++ - 0.5f;
                    float b = *pr++ - 0.5f;
                    r = (float)System.Math.Exp(r * r * sigma);
                    g = (float)System.Math.Exp(g * g * sigma);
                    // Adding 1e-12 keeps every weight above zero, so the sum used by Normalize
                    // never hits a zero reciprocal.
                    b = (float)System.Math.Exp(b * b * sigma);
                    *dst *= r * g * b;
                    *dst++ += 1e-12f;
                }
            }
        }

        /// <summary>
        /// Give a value of 255. to a pixel that has a value of 127. and gradually decreases to 0. everywhere else
        /// sigma controls how strong you want the middle-gray effect to be.
        /// </summary>
        public unsafe static void WellExposedness(IppImage gray, IppImage srcDst, double sigma = 0.2) {
            // Gray version of the same term: it multiplies into srcDst and then adds the same
            // 1e-12 floor.
            sigma = -1.0 / (2.0 * sigma * sigma);
            for (int y = 0; y < srcDst.Height; ++y) {
                float* pgray = (float*)gray[y];
                float* dst = (float*)srcDst[y];
                for (int x = 0; x < srcDst.Width; ++x) {
                    var d = *pgray++ - 0.5f;
                    d = (float)System.Math.Exp(d * d * sigma);
                    *dst *= d;
                    *dst++ += 1e-12f;
                }
            }
        }

        /// <summary>
        /// Quality of exposedness is a combination of contrast, saturation and well-exposedness
        /// </summary>
        public static IppImage[] QualityMeasure(IppImage[] sources, double saturationFactor = 10.0, double wellExposednessSigma = 0.2) {
            // Weights are multiplicative: contrast × well-exposedness for gray sources, and
            // contrast × saturation × well-exposedness for color sources.
            IppImage[] outs = new IppImage[sources.Length];
            for (int s = 0; s < sources.Length; s++) {
                IppImage src = sources[s];
                IppImage gray = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
                if (src.Format == IppFormat.ippFormat_32f_C1)  // grayscale source
                  {
                    Contrast(src, gray);
                    WellExposedness(src, gray, wellExposednessSigma);

                } else // color source
                  {
                    IppImage srcGray = new IppImage(src.Width, src.Height, IppFormat.ippFormat_32f_C1, isRGB: true);
                    IPP.RGBToGray_32f_C3C1R(src, src.Stride, srcGray, srcGray.Stride, src.Bounds);

                    Contrast(srcGray, gray);
                    Saturation(src, srcGray, gray, saturationFactor);
                    // The gray copy is released before the color term, which reads only the RGB
                    // source.
                    srcGray.Dispose();
                    WellExposednessColor(src, gray, wellExposednessSigma);
                }
                outs[s] = gray;
            }

            return outs;
        }

        /// <summary>
        /// Divides each mask by the per-pixel sum of all masks, so the weights at every pixel add
        /// up to 1. Example: 0.2 and 0.6 sum to 0.8 and become 0.25 and 0.75.
        /// </summary>
        public static void Normalize(IppImage[] masks) {
            /// Sum up all mask's pixel values
            IppImage sum = IppImage.CreateSum(masks);

            /// Find out reciprocal              
            sum.Reciprocal();


            /// multiply all masks by this reciprocal values (pixel by pixel multiplication)
            for (int s = 0; s < masks.Length; s++) {
                // Changes each caller's mask in place.
                masks[s].Multiply(sum);
            }

            sum.Dispose();
        }
    }
}
