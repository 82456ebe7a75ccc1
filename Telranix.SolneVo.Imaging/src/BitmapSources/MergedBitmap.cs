/*
 * Pairs two bitmap sources as one bitmap: size and DPI come from the first, the palette is always
 * null, and the format is derived from both source formats.
 */
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class MergedBitmap : CustomBitmap
    {
        private BitmapSource? _source1;
        private BitmapSource? _source2;
        private PixelFormat _mergedFormat;

        /// <summary>
        /// Used by CreateInstanceCore when the bitmap is cloned; CopyCore fills the fields.
        /// </summary>
        protected MergedBitmap()
        {
        }

        public MergedBitmap(BitmapSource source1, BitmapSource source2)
        {
            _source1 = source1;
            _source2 = source2;

            // Only an Rgb24 first source with a Gray8 second yields Bgra32; any other pair leaves
            // the format at default(PixelFormat).
            if (_source1.Format == PixelFormats.Rgb24 && _source2.Format == PixelFormats.Gray8)
                _mergedFormat = PixelFormats.Bgra32;
        }

        public BitmapSource? Source1 => _source1;

        public BitmapSource? Source2 => _source2;

        /// <summary>
        /// Reads from _source1 on each call; an instance made by the protected constructor needs
        /// CopyCore to set it first.
        /// </summary>
        public override double DpiX => _source1!.DpiX;

        public override double DpiY => _source1!.DpiY;

        public override PixelFormat Format => _mergedFormat;

        public override int PixelWidth => _source1!.PixelWidth;

        public override int PixelHeight => _source1!.PixelHeight;

        public override BitmapPalette Palette => null;

        public new MergedBitmap Clone() => (MergedBitmap)base.Clone();

        public new MergedBitmap CloneCurrentValue() => (MergedBitmap)base.CloneCurrentValue();

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            // The cast requires a MergedBitmap; the copy refers to the same two sources and
            // format.
            var source = (MergedBitmap)sourceBitmap;
            _source1 = source._source1;
            _source2 = source._source2;
            _mergedFormat = source._mergedFormat;
        }
    }
}
