/*
 * A chained bitmap stage with no fields or pixel code of its own. Its overrides only re-type the
 * base Clone and CloneCurrentValue results, and its copy hook delegates to the base.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class HistogramEqualizedBitmap : ChainedBitmap
    {
        /// <summary>
        /// Constructor for attached properties.
        /// </summary>
        protected HistogramEqualizedBitmap() { }

        public HistogramEqualizedBitmap(BitmapSource source)
          : base(source)
        {
        }

        #region - Overrides

        /// <summary>
        /// Hides the base Clone to return the derived type. The cast fails if the base yields
        /// another type.
        /// </summary>
        public new HistogramEqualizedBitmap Clone()
        {
            return (HistogramEqualizedBitmap)base.Clone();
        }

        public new HistogramEqualizedBitmap CloneCurrentValue()
        {
            return (HistogramEqualizedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            HistogramEqualizedBitmap source = (HistogramEqualizedBitmap)sourceBitmap;
        }
        #endregion
    }
}
