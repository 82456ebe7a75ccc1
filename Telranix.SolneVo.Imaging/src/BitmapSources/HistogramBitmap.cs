/*
 * A chained bitmap stage that stores shadow and highlight clipping amounts given at construction.
 * It adds no pixel processing of its own. Its copy override carries both amounts into clones, so a
 * clone keeps the same settings as its source.
 */
using Telranix.SolneVo.Imaging;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class HistogramBitmap : ChainedBitmap
    {
        /// <summary>
        /// Taken as given by the constructor, with no range check.
        /// </summary>
        private float m_ShadowClipping;
        private float m_HighlightClipping;

        /// <summary>
        /// Constructor for attached properties.
        /// </summary>
        protected HistogramBitmap() { }

        public HistogramBitmap(BitmapSource source, float shadowClipping, float highlightClipping)
          : base(source)
        {
            m_ShadowClipping = shadowClipping;
            m_HighlightClipping = highlightClipping;
        }

        public new HistogramBitmap Clone()
        {
            return (HistogramBitmap)base.Clone();
        }

        public new HistogramBitmap CloneCurrentValue()
        {
            return (HistogramBitmap)base.CloneCurrentValue();
        }

        /// <summary>
        /// The cast throws InvalidCastException when the source is not a HistogramBitmap, before
        /// any field is copied.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            HistogramBitmap image = (HistogramBitmap)sourceBitmap;

            this.m_ShadowClipping = image.m_ShadowClipping;
            this.m_HighlightClipping = image.m_HighlightClipping;

        }
    }
}
