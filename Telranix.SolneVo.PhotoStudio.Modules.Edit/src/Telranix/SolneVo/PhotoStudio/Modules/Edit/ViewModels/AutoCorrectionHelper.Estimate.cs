using System;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Controls;
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;
using static Telranix.SolneVo.PhotoStudio.Modules.Edit.Models.RenderingEngine;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.ViewModels
{
    public partial class AutoCorrectionHelper
    {
        /// <summary>
        /// Runs on the helper's scheduler. The image is reduced to the estimate size (512 px on
        /// the short edge), the target look is built from it (exposure fusion when
        /// <paramref name="fuse"/> is set, else an equalized tone curve), then exposure, shadows
        /// and highlights are searched on the grey image against the grey target, and contrast,
        /// saturation and vibrance on the colour image with that first result applied. With a
        /// debug directory, the working images are saved there.
        /// </summary>
        private AutoExposure Estimate(BitmapSource source, bool fuse, CancellationToken token)
        {
            FireProgress("Auto Exposure Estimation", 0.0);
            CreateAutoExposureInputs(source, _user_estimatesize, fuse, out var gray, out var color, out var grayTarget, out var colorTarget);
            var mask = Denoised(gray);
            Save_Png(color, "input");
            Save_Png(colorTarget, fuse ? "target_fusion" : "target_equalized");
            token.ThrowIfCancellationRequested();

            try
            {
                var mono = EstimateSettingsMono(gray, mask, grayTarget, token);
                using var exposed = (IppMemoryBitmap)new AutoExposure(mono.Exposure, mono.Shadows, mono.Highlights).GetBitmap(color);
                exposed.Freeze();
                var chroma = EstimateSettingsColor(exposed, colorTarget, token);

                var result = CombineAutoExposure(mono, chroma);
                if (IsDebug)
                {
                    Save_Png(result.GetBitmap(color), "result_" + result.Specs);
                }
                FireProgress("Auto Exposure Estimation", 1.0);
                return result;
            }
            finally
            {
                mask.Dispose();
                gray.Dispose();
                color.Dispose();
                grayTarget.Dispose();
                colorTarget.Dispose();
            }
        }

        /// <summary>
        /// Number of synthetic exposures fused into the exposure-fusion target, spread evenly from
        /// -2 to +2 stops (the range the exposure search covers).
        /// </summary>
        private const int AutoExposureFusionCount = 5;

        /// <summary>
        /// Share of the tone curve taken from the equalized histogram for the target without
        /// fusion; the rest keeps the picture's own tones.
        /// </summary>
        private const double AutoExposureEqualization = 0.5;

        /// <summary>
        /// Exposure, shadows and highlights come from the monochrome pass, contrast, saturation and
        /// vibrance from the colour pass, which ran on the image with the first pass applied.
        /// </summary>
        internal static AutoExposure CombineAutoExposure(AutoExposure mono, AutoExposure chroma)
        {
            return new AutoExposure(mono.Exposure, mono.Shadows, mono.Highlights, chroma.Contrast, 0, 0, chroma.Saturation, chroma.Vibrance)
            {
                IsActive = true,
                MSE = chroma.MSE,
                PSNR = chroma.PSNR,
            };
        }

        /// <summary>
        /// Builds the working copies the estimators compare: the image scaled to
        /// <paramref name="workingSize"/> in colour (Rgba128Float) and grey (Gray32Float), and the
        /// look the estimate tries to reach. With <paramref name="fuse"/> the target is the
        /// exposure fusion of synthetic exposures from -2 to +2 stops; without it, the image with
        /// its luminance moved halfway towards an equalized histogram. All four are frozen and the
        /// same size.
        /// </summary>
        internal static void CreateAutoExposureInputs(BitmapSource source, ImageLength workingSize, bool fuse, out IppMemoryBitmap gray, out IppMemoryBitmap color, out IppMemoryBitmap grayTarget, out IppMemoryBitmap colorTarget)
        {
            double scale = workingSize.ComputeScale(source.PixelWidth, source.PixelHeight, 1.0);
            BitmapSource scaled = scale < 1.0 ? new ResizedBitmap(source, scale, IppiInterpolationType.Lanczos) : source;

            color = new IppMemoryBitmap(scaled.EnsureFormat(PixelFormats.Rgba128Float));
            color.Freeze();
            gray = new IppMemoryBitmap(color.EnsureFormat(PixelFormats.Gray32Float));
            gray.Freeze();

            if (fuse)
            {
                var exposures = new double[AutoExposureFusionCount];
                for (int i = 0; i < exposures.Length; i++)
                {
                    exposures[i] = -2.0 + 4.0 * i / (exposures.Length - 1);
                }
                colorTarget = new IppMemoryBitmap(new ExposureFusionBitmap(color, exposures));
            }
            else
            {
                colorTarget = CreateEqualizedTarget(color, gray);
            }
            colorTarget.Freeze();
            grayTarget = new IppMemoryBitmap(colorTarget.EnsureFormat(PixelFormats.Gray32Float));
            grayTarget.Freeze();
        }

        /// <summary>
        /// Scales each pixel's colour by the gain that takes its luminance to the equalized tone
        /// curve; alpha is kept.
        /// </summary>
        private static IppMemoryBitmap CreateEqualizedTarget(BitmapSource color, BitmapSource gray)
        {
            int width = color.PixelWidth;
            int height = color.PixelHeight;
            var luminance = new float[width * height];
            gray.CopyPixels(luminance, width * sizeof(float), 0);
            var pixels = new float[width * height * 4];
            color.CopyPixels(pixels, width * 4 * sizeof(float), 0);

            const int bins = 256;
            var histogram = new int[bins];
            foreach (var l in luminance)
            {
                histogram[ToBin(l, bins)]++;
            }
            var curve = EqualizationCurve(histogram, AutoExposureEqualization);

            for (int i = 0; i < luminance.Length; i++)
            {
                double l = luminance[i];
                // Black stays black: there is no colour to scale.
                float gain = l > 1e-4 ? (float)(curve[ToBin(l, bins)] / l) : 1f;
                pixels[i * 4] *= gain;
                pixels[i * 4 + 1] *= gain;
                pixels[i * 4 + 2] *= gain;
            }

            var target = BitmapSource.Create(width, height, 96.0, 96.0, PixelFormats.Rgba128Float, null, pixels, width * 4 * sizeof(float));
            return new IppMemoryBitmap(target);
        }

        private static int ToBin(double value, int bins)
        {
            return Math.Clamp((int)(value * bins), 0, bins - 1);
        }

        /// <summary>
        /// Tone curve for a luminance histogram of values 0..1: for each bin, the value at the
        /// bin's centre moved by <paramref name="amount"/> (0..1) towards its place in the
        /// cumulative histogram, which spreads the tones over the whole range. An empty histogram
        /// gives the identity.
        /// </summary>
        internal static double[] EqualizationCurve(int[] histogram, double amount)
        {
            int bins = histogram.Length;
            var curve = new double[bins];
            long total = 0;
            foreach (var count in histogram)
            {
                total += count;
            }

            long cumulative = 0;
            for (int i = 0; i < bins; i++)
            {
                double centre = (i + 0.5) / bins;
                if (total == 0)
                {
                    curve[i] = centre;
                    continue;
                }
                // Half of the bin's own count is below its centre.
                double equalized = (cumulative + histogram[i] * 0.5) / total;
                cumulative += histogram[i];
                curve[i] = centre + (equalized - centre) * amount;
            }
            return curve;
        }
    }
}
