/*
 * Holds a value sigma and a position sigma, both narrowed to float, for a bitmap chained onto a
 * source, and carries them across Freezable cloning. The typed Clone and CloneCurrentValue hide
 * the base versions and cast their results. CopyCore copies the sigmas after the base state.
 */
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class BilateralFilterToAlphaBitmap : ChainedBitmap
    {
        private float m_posSigma;
        private float m_valSigma;

        protected BilateralFilterToAlphaBitmap()
        {
        }

        /// <summary>
        /// The value sigma comes before the position sigma in the argument list, the reverse of the
        /// field order.
        /// </summary>
        public BilateralFilterToAlphaBitmap(BitmapSource source, double valSigma, double posSigma)
            : base(source)
        {
            m_posSigma = (float)posSigma;
            m_valSigma = (float)valSigma;
        }

        #region Freezable Overrides
        new public BilateralFilterToAlphaBitmap Clone()
        {
            return (BilateralFilterToAlphaBitmap)base.Clone();
        }

        new public BilateralFilterToAlphaBitmap CloneCurrentValue()
        {
            return (BilateralFilterToAlphaBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// The sigma fields are copied onto the clone here.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast throws InvalidCastException if the copy source is of a different type.
            var source = (BilateralFilterToAlphaBitmap)sourceBitmap;
            m_posSigma = source.m_posSigma;
            m_valSigma = source.m_valSigma;
        }
        #endregion
    }


}
