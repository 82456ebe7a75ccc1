/*
 * A chained bitmap stage whose pixel copy only delegates to the base class, so pixels reach the
 * caller unchanged. The Clone and CloneCurrentValue overrides re-type the base results to this
 * class.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class HistoBitmap : ChainedBitmap
    {
        private HistogramData m_Histogram;

        /// <summary>
        /// Constructor for attached properties.
        /// </summary>
        protected HistoBitmap() { }

        public HistoBitmap(BitmapSource source)
          : base(source)
        {
        }

        #region - Functions
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {

          base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }
        #endregion - Functions

        #region - Overrides

        /// <summary>
        /// Hides the base Clone so callers receive the derived type. The cast throws
        /// InvalidCastException if the base returns another type.
        /// </summary>
        public new HistoBitmap Clone()
        {
            return (HistoBitmap)base.Clone();
        }

        public new HistoBitmap CloneCurrentValue()
        {
            return (HistoBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// Copies nothing beyond what the base copy carries. The cast throws if the source is not a
        /// HistoBitmap.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            HistoBitmap source = (HistoBitmap)sourceBitmap;
        }

        #endregion
    }
}
