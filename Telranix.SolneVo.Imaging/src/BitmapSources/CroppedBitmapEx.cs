/*
 * Presents a rectangular window of a chained source as a bitmap of its own, reporting the window's
 * width and height as its pixel size.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class CroppedBitmapEx : ChainedBitmap
    {
        #region Constructors

        /// <summary>
        /// Leaves _sourceRect at its default, so PixelWidth and PixelHeight are 0 until CopyCore
        /// fills it.
        /// </summary>
        protected CroppedBitmapEx()
        { }

        public CroppedBitmapEx(BitmapSource source, Int32Rect sourceRect) : base(source)
        {
            // The requested rect is intersected with source.Bounds() so that it cannot reach past
            // the source. If Bounds() is the full 100×80 image, (90,70,20,20) becomes
            // (90,70,10,10).
            _sourceRect = sourceRect.Intersect(source.Bounds());
        }
        #endregion

        #region P:PixelWidth

        public override int PixelWidth
        {
            get { return _sourceRect.Width; }
        }

        #endregion

        #region P:PixelHeight

        public override int PixelHeight
        {
            get { return _sourceRect.Height; }
        }

        #endregion

        #region M:Clone2

        public new CroppedBitmapEx Clone()
        {
            return (CroppedBitmapEx)base.Clone();
        }

        #endregion

        #region M:CloneCurrentValue2

        public new CroppedBitmapEx CloneCurrentValue()
        {
            return (CroppedBitmapEx)base.CloneCurrentValue();
        }

        #endregion

        #region M:CopyCore(CustomBitmap,Boolean,Boolean)

        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

            var s = (CroppedBitmapEx)sourceBitmap;

            // Int32Rect is a struct, so the copy gets its own rect value rather than a shared one.
            _sourceRect = s._sourceRect;
        }

        #endregion

        #region F:_sourceRect

        private Int32Rect _sourceRect;

        #endregion
    }
}
