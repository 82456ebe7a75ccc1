/*
 * Mask-aware sharpening stage that stores the amount, a Gaussian sigma derived from the radius, a
 * detail level and a scaled noise-reduction strength; it requests a fixed four-pixel border and
 * reports a sharpness adjustment only where the mask is not identity.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class SharpenedBitmap : MaskedBitmapEx
    {
        private static readonly float[] GaussianWeights = new float[]
        {
            0.383103f, 0.241843f, 0.060626f, 0.00598f
        };
        private float _radius;
        private float _removeNoise;
        private float _amount;
        private float _detail;

        public SharpenedBitmap(System.Windows.Media.Imaging.BitmapSource source, double amount, double radius, double reduceNoise, double detail = 0.5)
            : base(source)
        {
            _amount = (float)amount;
            _radius = (float)GaussianHelper.GetSigmaFromRadius(radius);
            // Maps detail from 0..1 onto -1..1, so the default 0.5 becomes 0.
            _detail = (float)detail * 2 - 1;

            if (_radius > 1)
                throw new ArgumentOutOfRangeException("radius", "radius is too large");

            // Noise reduction is scaled down twentyfold, so 1 becomes 0.05.
            _removeNoise = (float)reduceNoise * 0.05f;
        }

        public override int DesiredBorder => GaussianWeights.Length;

        private IppImage ApplyBilateralFastFilter16u(IppImage src, float sigmaData, float sigmaSmooth)
        {
            IppImage i8u = new IppImage(src.Width, src.Height, IppFormat.ippFormat_8u_C1, src.BorderInMem, true, "1");
            // Maps float values 0..1 onto 0..255 in an 8-bit copy, over the bounds including the
            // border.
            IPP.Scale_32f8u_C1R((IntPtr)src, src.Stride, (IntPtr)i8u, i8u.Stride, src.BoundsWithBorder, 0f, 1f);

            IppImage result = new IppImage(src.Width, src.Height, src.Format, src.BorderInMem, true, "1");

            // sigmaSmooth is multiplied by 255 to match the 0..255 range of the 8-bit copy; the
            // copy is disposed here, while the caller owns the result.
            CV.FastGlobalSmootherFilter_32f_C1R((IntPtr)i8u, i8u.Stride, 1, (IntPtr)src, src.Stride, (IntPtr)result, result.Stride, src.BoundsWithBorder, sigmaData, sigmaSmooth * 255, 0.25, 3);
            i8u.Dispose();

            return result;
        }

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
