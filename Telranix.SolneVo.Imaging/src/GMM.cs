/*
 * Evaluates a five-component Gaussian mixture over three-channel colors. The color indexer sums
 * each component's weight times its density. The component indexer computes
 * exp(-0.5·dᵀΣ⁻¹d)/sqrt(det Σ) from the inverse covariance and determinant that addSample stores.
 * Components whose weight is not positive contribute zero.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    public class GMM
    {
        private readonly IppImage accum = new IppImage(1, 65, IppFormat.ippFormat_32f_C2, default(Int32Thickness), true, "1");
        private readonly float[] coefs = new float[5];
        private readonly float3[] mean = new float3[5];
        private readonly float[] denom = new float[5];
        private readonly float3x3[] cov = new float3x3[5];
        private readonly float3x3[] cov_inverse = new float3x3[5];

        public GMM()
        {
            for (int cci = 0; cci < 5; cci++)
            {
                if (coefs[cci] > 0)
                    addSample(cci);
            }
        }

        public double this[float3 color]
        {
            get
            {
                float partial = 0;

                for (int cci = 0; cci < 5; cci++)
                    partial += coefs[cci] * this[cci, color];

                return partial;
            }
        }

        public float this[int ci, float3 color]
        {
            get
            {
                float res = 0;
                if (coefs[ci] > 0)
                {
                    var diff = color - mean[ci];
                    var inv = cov_inverse[ci];
                    // The quadratic form uses OffsetX and OffsetY as the third-row entries of the
                    // first two columns of the inverse covariance.
                    double mult = diff.X * (diff.X * inv.M11 + diff.Y * inv.M21 + diff.Z * inv.OffsetX)
                        + diff.Y * (diff.X * inv.M12 + diff.Y * inv.M22 + diff.Z * inv.OffsetY)
                        + diff.Z * (diff.X * inv.M13 + diff.Y * inv.M23 + diff.Z * inv.M33);
                    // The determinant in denom is square-rooted here; a component with zero weight
                    // skips this and yields 0.
                    res = 1f / (float)Math.Sqrt(denom[ci]) * (float)Math.Exp(-0.5 * mult);
                }
                return res;
            }
        }

        private void addSample(int ci)
        {
            if (coefs[ci] > 0)
            {
                // The determinant is kept for normalising the density, and the inverse goes to
                // cov_inverse for the quadratic form.
                denom[ci] = cov[ci].Determinant;

                var inv = cov[ci];
                inv.Invert();
                cov_inverse[ci] = inv;
            }
        }
    }
}
