/*
 * Wraps exposure fusion as a chained bitmap. The constructor builds one exposure-adjusted sRGB
 * view of the source per requested exposure. CopyPixelsCore then reads the requested rectangle
 * from every view, fuses them, optionally boosts detail with the local Laplacian filter, and
 * converts the result into the caller's buffer format.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources {
    /// <summary>
    /// Implementing the same feature as a chained bitmap
    /// </summary>
    public class ExposureFusionBitmap : ChainedBitmap {
        public ExposureFusionBitmap(BitmapSource source, double[] exposures, double ws = 1.0, double wc = 1.0, double we = 1.0, double mu = 0.5, double sigma = 0.2, double detail = 3.0, bool is_log = false) :
          base(source) {
            // Same taps as ExposureFusion.Kernel.
            kernel = new[] { 0.06136f, 0.24477f, 0.38774f, 0.24477f, 0.06136f };
            ExposedBitmaps = new BitmapSource[exposures.Length];
            for (int i = 0; i < exposures.Length; i++) {
                // Each view changes only the exposure; the other color arguments are fixed.
                ExposedBitmaps[i] = new ExposureAndWhiteBalanceBitmap(source, ColorSpaces.sRGB, exposures[i], 0.0, 0.0, 0.0, 1.0, 0.0, false);
            }

            wellExposedness = ws;
            contrast = wc;
            saturation = we;
            wellExposednessSigma = sigma;
            detail_factor = detail;

            is_log_ = is_log;
        }
        BitmapSource[] ExposedBitmaps;
        double wellExposedness, contrast, saturation, wellExposednessSigma;

        double detail_factor;
        float[] kernel;

        bool is_log_;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride) {
            IppImage[] layers = new IppImage[ExposedBitmaps.Length];
            for (int i = 0; i < layers.Length; i++) {
                layers[i] = IppImage.Create(
                    ExposedBitmaps[i],
                    sourceRect,
                    default,
                    IppFormat.ippFormat_32f_C3,
                    IppChannelOrder.RGB
                );
            }
            // Fusion runs with a fixed saturation factor of 1.0, a sigma of 0.2 and percentile
            // normalization on, rather than the stored settings.
            IppImage I = ExposureFusion.EnfuseImpl(layers, 1.0, 0.2, true, is_log_);
            foreach (IppImage layer in layers) {
                layer.Dispose();
            }
            if (detail_factor != 0.0) {
                // Ten levels across 0..1 with sigma 0.1; a detail_factor of 0 skips the filter
                // entirely.
                IppImage filtered = ExposureFusion.FastLocalLaplacianFilter(I, 0.0, 1.0, 10, detail_factor, 0.1, false);
                I.Dispose();
                I = filtered;
            }
            IPP.Convert(I, I.Stride, I.Format, buffer, stride, IPP.GetIppFormat(Format), I.Bounds, !Format.IsRGB());
            I.Dispose();
        }

        /// <summary>
        /// For each index i, j is the first position where h2 reaches h1[i]; the output is the
        /// integer midpoint of i and j. Example: i = 4, j = 7 gives 5. extraEntry repeats the last
        /// value.
        /// </summary>
        public static float[] ContrastChangeFunction(float[] h1, float[] h2, bool extraEntry = true) {
            float[] outs = new float[h1.Length + (extraEntry ? 1 : 0)];
            int j = 0;
            for (int i = 0; i < h1.Length; i++) {
                j = 0;
                for (; j < h2.Length && h2[j] < h1[i]; j++) {
                }
                outs[i] = (i + j) / 2;
            }
            if (extraEntry) {
                outs[h1.Length] = outs[h1.Length - 1];
            }
            return outs;
        }

        /// <summary>
        /// Same mapping stored as bytes, halving with a shift. Example: i = 200, j = 101 gives 150.
        /// </summary>
        public static byte[] ContrastChangeFunction_8u(float[] h1, float[] h2) {
            byte[] outs = new byte[h1.Length];
            int j = 0;
            for (int i = 0; i < h1.Length; i++) {
                j = 0;
                for (; j < h2.Length && h2[j] < h1[i]; j++) {
                }
                outs[i] = (byte)((i + j) >> 1);
            }
            return outs;
        }
    }
}
