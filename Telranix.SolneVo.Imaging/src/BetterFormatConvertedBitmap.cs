/*
 * Wraps a source and reports a caller-chosen pixel format through Format. CopyCore carries that
 * field over, so the typed Clone and CloneCurrentValue results report the same format as the
 * original.
 */
using System.Diagnostics.Contracts;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class BetterFormatConvertedBitmap : ChainedBitmap
    {
        private PixelFormat _format;

        public BetterFormatConvertedBitmap(BitmapSource source, PixelFormat format)
            : base(source)
        {
            _format = format;
        }

        public override PixelFormat Format => _format;

        public new BetterFormatConvertedBitmap Clone()
        {
            return (BetterFormatConvertedBitmap)base.Clone();
        }

        public new BetterFormatConvertedBitmap CloneCurrentValue()
        {
            return (BetterFormatConvertedBitmap)base.CloneCurrentValue();
        }

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // The cast throws InvalidCastException if sourceBitmap is any other CustomBitmap type.
            var borderedBitmap = (BetterFormatConvertedBitmap)sourceBitmap;
            _format = borderedBitmap._format;
        }
    }
}
