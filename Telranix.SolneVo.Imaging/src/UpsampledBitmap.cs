/*
 * Reports a target width and height instead of its source's size and carries a CodePath setting;
 * copying pixels is left to ChainedBitmap.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class UpsampledBitmap : ChainedBitmap
    {
        private int targetWidth;
        private int targetHeight;
        private CodePath codePath;

        public UpsampledBitmap(BitmapSource source, int targetWidth, int targetHeight) : base(source)
        {
            this.targetWidth = targetWidth;
            this.targetHeight = targetHeight;
        }

        public CodePath CodePath
        {
            get => codePath;
            set => codePath = value;
        }

        public override int PixelWidth => targetWidth;
        public override int PixelHeight => targetHeight;

        #region cloning
        public new UpsampledBitmap Clone() => (UpsampledBitmap)base.Clone();
        public new UpsampledBitmap CloneCurrentValue() => (UpsampledBitmap)base.CloneCurrentValue();

        /// <summary>
        /// Copies base state first, then this class's fields from sourceBitmap, which must be an
        /// UpsampledBitmap for the cast; a field added to the class but not here keeps its default
        /// in the copy.
        /// </summary>
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            UpsampledBitmap source = (UpsampledBitmap)sourceBitmap;
            this.codePath = source.codePath;
            this.targetWidth = source.targetWidth;
            this.targetHeight = source.targetHeight;            
        }

        #endregion
    }
}
