/*
 * Holds blend-mode helpers on 0..1 floats for a chained bitmap. The constructor stores intensity,
 * sigma and opacity as floats.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources {
    public class FakeHdrBitmap : ChainedBitmap {
        protected FakeHdrBitmap() { }

        public FakeHdrBitmap(BitmapSource source, double intensity, double sigma, double opacity)
          : base(source) {
            this.intensity = (float)intensity;
            this.sigma = (float)sigma;
            this.opacity = (float)opacity;
        }

        private float intensity, sigma, opacity;

        /// <summary>
        /// Multiply below 0.5 and screen above. Example: a = 0.25, b = 0.6 gives 0.3.
        /// </summary>
        public float Overlay(float a, float b) {
            return a < 0.5f ? 2f * a * b : 1f - 2f * (1f - a) * (1f - b);
        }

        public float LinearDodge(float a, float b) {
            return System.Math.Min(a + b, 1f);
        }

        public float LinearBurn(float a, float b) {
            return System.Math.Max(a + b - 1f, 0f);
        }

        public float LinearLight(float a, float b) {
            // Example: a = 0.4, b = 0.7 dodges with 0.4, giving 0.8.
            return b < 0.5f ? LinearBurn(a, 2f * b) : LinearDodge(a, 2f * (b - 0.5f));
        }

        public float LinearLight(float a, float b, float opacity) {
            return Lerp(a, LinearLight(a, b), opacity);
        }

        /// <summary>
        /// Below 0.5, b is boosted toward 3b by (0.5 − a)². Example: a = 0.1 gives c = 1.32b and a
        /// result of 0.264b. Values at 0.5 or above pass through unchanged.
        /// </summary>
        public float HdrOverlay(float a, float b) {
            if (a < 0.5f) {
                var d = 0.5f - a;
                var c = Lerp(b, 3.0f * b, d * d);
                return 2f * a * c;
            }
            return a;
        }

        private float Lerp(float a, float b, float c) {
            return a + (b - a) * c;
        }
    }
}
