using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources {
    public static partial class ExposureFusion {

        /// <summary>
        /// Returns { low, high }: the values below which lowPercentile and highPercentile of all
        /// float samples of the image lie (every channel counts). The values are found on a
        /// 65536-bin histogram between the image minimum and maximum.
        /// </summary>
        public unsafe static float[] PercentileMinMax(IppImage src, int srcStride, Int32Size roiSize, float lowPercentile, float highPercentile) {
            int rowLength = roiSize.Width * IPP.GetChannelCount(src.Format);
            IntPtr origin = (IntPtr)src;

            float min = float.MaxValue;
            float max = float.MinValue;
            for (int y = 0; y < roiSize.Height; y++) {
                float* p = (float*)(origin + y * srcStride);
                for (int i = 0; i < rowLength; i++) {
                    min = Math.Min(min, p[i]);
                    max = Math.Max(max, p[i]);
                }
            }
            if (!(max > min)) {
                return new[] { min, max };
            }

            const int binCount = 65536;
            long[] histogram = new long[binCount];
            float scale = (binCount - 1) / (max - min);
            for (int y = 0; y < roiSize.Height; y++) {
                float* p = (float*)(origin + y * srcStride);
                for (int i = 0; i < rowLength; i++) {
                    histogram[(int)((p[i] - min) * scale)]++;
                }
            }

            long total = (long)rowLength * roiSize.Height;
            long lowCount = (long)(lowPercentile * total);
            long highCount = (long)(highPercentile * total);
            float low = min;
            float high = max;
            bool lowFound = false;
            long count = 0;
            for (int b = 0; b < binCount; b++) {
                count += histogram[b];
                if (!lowFound && count > lowCount) {
                    low = min + b / scale;
                    lowFound = true;
                }
                if (count >= highCount) {
                    high = Math.Min(max, min + (b + 1) / scale);
                    break;
                }
            }
            return new[] { low, high };
        }

        /// <summary>
        /// WellExposednessColor with the options' sigma and target value. With a mean grey image
        /// the target moves toward the mean as WellExposedness2 does:
        /// beta 1 keeps the fixed value, beta 0 takes the mean only.
        /// </summary>
        public unsafe static void WellExposednessColorDebug(IppImage rgb, IppImage srcDst, ExposureFusionOptions options, IppImage mean) {
            double sigma = -1.0 / (2.0 * options.WellExposednessSigma * options.WellExposednessSigma);
            float value = (float)options.WellExposednessValue;
            float beta = 1.0f - (float)options.WellExposednessBeta;
            for (int y = 0; y < srcDst.Height; ++y) {
                float* pr = (float*)rgb[y];
                float* dst = (float*)srcDst[y];
                float* pmean = mean != null ? (float*)mean[y] : null;
                for (int x = 0; x < srcDst.Width; ++x) {
                    float target = pmean != null ? System.MathHelper.Lerp(pmean[x], value, beta) : value;
                    float r = *pr++ - target;
                    float g = *pr++ - target;
                    float b = *pr++ - target;
                    r = (float)Math.Exp(r * r * sigma);
                    g = (float)Math.Exp(g * g * sigma);
                    b = (float)Math.Exp(b * b * sigma);
                    *dst *= r * g * b;
                    *dst++ += 1e-12f;
                }
            }
        }
    }
}
