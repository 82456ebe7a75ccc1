/*
 * Holds a denoising threshold for a chained source bitmap, together with three-tap filter helpers
 * over grids of float4 values. HorizontalFilter runs VerticalFilter along each row of the grid and
 * then combines three neighbouring filtered rows. Each input value therefore yields two mirrored
 * results in each direction, and the output is twice as large both ways. Fdx supplies the weights
 * for both passes, Norm1 averages component magnitudes, and CopyCore copies the threshold into
 * clones.
 */
using System;
using System.Windows.Media.Imaging;
using Math = System.Math;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Implements a WaveletDenoised using a one chained bitmap.
    /// </summary>
    public class WaveletDenoisedBitmap : ChainedBitmap
    {
        /// <summary>
        /// Threshold.
        /// </summary>
        float _threshold;

        /// <summary>
        /// WaveletDenoisedBitmap's constructor.
        /// </summary>
        protected WaveletDenoisedBitmap()
        {
        }

        /// <summary>
        /// Creates a WaveletDenoised bitmap that chains another.
        /// </summary>
        /// <param name="source">Chained source bitmap.</param>
        public WaveletDenoisedBitmap(BitmapSource source, double threshold)
            : base(source)
        {
            this._threshold = (float)threshold;
        }

        #region Implentation

        #region Accessors

        /// <summary>
        /// Averages the absolute X, Y and Z components and ignores W; for (0.3, −0.6, 0.9, w) it
        /// returns 0.6.
        /// </summary>
        public float Norm1(float4 p)
        {
            return (Math.Abs(p.X) + Math.Abs(p.Y) + Math.Abs(p.Z)) / 3f;
        }

        #endregion // Accessors

        #region  Denoise functions

        /// <summary>
        /// Writes 2·width results into acc for row l. Each position j gives Fdx and its mirror over
        /// entries j−1, j and j+1, with the first and last entries repeated at the ends. width must
        /// be at least 2, and acc must hold at least 2·width values.
        /// </summary>
        static void VerticalFilter(float4[][] data, int width, int l, float4[] acc)
        {
            int k = 0;
            float4 r0, r1, r2;

            // downward reflection
            r0 = r1 = data[l][k];
            r2 = data[l][k + 1];
            int i = 0;
            acc[i++] = Fdx(r0, r1, r2);
            acc[i++] = Fdx(r2, r1, r0);

            // After this loop k is width − 2, so the final pair centres on the last entry.
            for (int j = 1; j < width - 1; j++)
            {
                r0 = data[l][k];
                r1 = data[l][k + 1];
                r2 = data[l][k + 2];
                acc[i++] = Fdx(r0, r1, r2);
                acc[i++] = Fdx(r2, r1, r0);
                k += 1;
            }

            r0 = data[l][k];
            r1 = data[l][k + 1];
            r2 = data[l][k + 1];
            acc[i++] = Fdx(r0, r1, r2);
            acc[i] = Fdx(r2, r1, r0);
        }

        /// <summary>
        /// Returns 2·length arrays of 2·width values. Output rows 2i and 2i+1 come from filtered
        /// input rows i+1, i and i−1, clamped to the first and last rows, so length must be at
        /// least 1.
        /// </summary>
        static float4[][] HorizontalFilter(float4[][] data, int width, int length)
        {
            float4[][] ret = new float4[length * 2][];

            float4[] startRow = new float4[2 * width];
            float4[] row0 = new float4[2 * width];
            float4[] row1 = new float4[2 * width];

            // Rows 0 and 1 of the sliding window both start from the last row, giving a clamped edge like
            // the horizontal padding.
            VerticalFilter(data, width, length - 1, row0);
            VerticalFilter(data, width, length - 1, row1);

            for (int i = length - 1; i > -1; i--)
            {
                float4[] gLow = ret[2 * i] = new float4[width * 2];
                float4[] gHigh = ret[2 * i + 1] = new float4[width * 2];

                // Rotating the three buffers reuses the one that just left the window, so each
                // step filters only one new row into row1.
                float4[] swap = startRow;
                startRow = row0;
                row0 = row1;
                row1 = swap;

                if (i > 0)
                {
                    VerticalFilter(data, width, i - 1, row1);
                }
                else
                {
                    // At i = 0 there is no row before it, so row 0 is filtered again and stands in
                    // for the missing neighbour.
                    VerticalFilter(data, width, i, row1);
                }

                for (int j = width * 2 - 1; j > -1; j--)
                {
                    float4 a = startRow[j];
                    float4 b = row0[j];
                    float4 c = row1[j];

                    gLow[j] = Fdx(a, b, c);
                    gHigh[j] = Fdx(c, b, a);
                }
            }
            return ret;
        }

        /// <summary>
        /// The weights 5, 10 and 1 over 16 sum to one, so a constant input comes back unchanged.
        /// Swapping a and c gives the mirrored filter used for the second value of each pair.
        /// </summary>
        static float4 Fdx(float4 a, float4 b, float4 c)
        {
            return (1 / 16.0f) * (5f * a + 10f * b + c);
        }

        #endregion

        #endregion // implentation

        #region Clone

        /// <summary>
        /// Returns a modifiable clone of this bitmap.
        /// </summary>
		public new WaveletDenoisedBitmap Clone()
		{
			return (WaveletDenoisedBitmap)base.Clone();
		}

        /// <summary>
        /// Returns a modifiable clone of this bitmap using its current values.
        /// </summary>
		public new WaveletDenoisedBitmap CloneCurrentValue()
		{
			return (WaveletDenoisedBitmap)base.CloneCurrentValue();
		}

		/// <summary>
		/// Implementation of <see cref="Freezable.CopyCore(Freezable)"/>.
		/// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
		{
			base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen); // Copy synchronized 
            // The cast throws InvalidCastException if sourceBitmap is not a WaveletDenoisedBitmap;
            // the base state has already been copied by then.
            this._threshold = ((WaveletDenoisedBitmap)sourceBitmap)._threshold;
		}
		#endregion // Clone
    }

}
