/*
 * Mask-aware bitmap stage that holds sharpening and noise-reduction settings, sizes the border it
 * requests from them, and reports a sharpness adjustment only where the mask is not identity.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LabSharpenedBitmap : MaskedBitmapEx
    {
        private static readonly float[] GaussianWeights = new float[]
        {
            0.383103f, 0.241843f, 0.060626f, 0.00598f
        };
        private float _radius;
        private float _reduceNoise;
        private float _amount;
        private float _reduceNoiseRadius;

        public LabSharpenedBitmap(System.Windows.Media.Imaging.BitmapSource source, double amount, double radius, double reduceNoise, double reduceNoiseRadius)
            : base(source)
        {
            _amount = (float)amount;
            // The radius is turned into a Gaussian sigma, and any sigma above 1 throws.
            _radius = (float)GaussianHelper.GetSigmaFromRadius(radius);

            if (_radius > 1)
                throw new ArgumentOutOfRangeException("radius", "radius is too large");

            _reduceNoise = (float)reduceNoise;
            _reduceNoiseRadius = (float)reduceNoiseRadius;
        }

        /// <summary>
        /// Four pixels for the weight table, plus the rounded-up noise radius only when noise
        /// reduction is on; for example, reduceNoise 0.3 with radius 2.5 gives 3 + 4 = 7, and
        /// reduceNoise 0 gives 4.
        /// </summary>
        public override int DesiredBorder => (_reduceNoise > 0? (int)Math.Ceiling(_reduceNoiseRadius) : 0) + GaussianWeights.Length;

        public override System.Collections.Generic.List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            var r = new System.Collections.Generic.List<LocalAdjustment>();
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
    }
}
