/*
 * Base for chained bitmaps that depend on masks: subclasses report the local adjustments they need
 * for a rectangle and fetch masks through MaskHelper. The three mask lookups all end in one
 * MaskHelper.GetMask call; without a helper they return false, a null mask and a mask value of 0.
 * Pixel copying is passed straight to the base class.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Memory;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public abstract class MaskedBitmapEx : ChainedBitmap
    {
        public MaskedBitmapHelper MaskHelper { get; set; }

        /// <summary>
        /// MaskGeneratorBitmap calls this with its request grown by the cumulated border and
        /// clipped to bounds, and merges the returned regions into one cache request.
        /// </summary>
        public abstract List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect);

        protected bool TryGetMask(Int32Rect sourceRect, MaskSemantic semantic, out IppImage mask, out float maskValue)
        {
            // Asks for no border: a zero thickness on all sides, with the default replicate border
            // type.
            return TryGetMaskBorder(sourceRect, semantic, new Int32Thickness(0), out mask, out maskValue);
        }

        protected bool TryGetMaskBorder(Int32Rect sourceRect, MaskSemantic semantic, int requestedBorder, out IppImage mask, out float maskValue, IppiBorderType borderType = IppiBorderType.ippBorderRepl, float borderValue = 0.0f)
        {
            // One int border is applied equally to the left, top, right and bottom.
            return TryGetMaskBorder(sourceRect, semantic, new Int32Thickness(requestedBorder), out mask, out maskValue, borderType, borderValue);
        }

        protected bool TryGetMaskBorder(Int32Rect sourceRect, MaskSemantic semantic, Int32Thickness requestedBorder, out IppImage mask, out float maskValue, IppiBorderType borderType = IppiBorderType.ippBorderRepl, float borderValue = 0.0f)
        {
            if (MaskHelper == null)
            {
                mask = null;
                maskValue = 0;
                return false;
            }
            return MaskHelper.GetMask(sourceRect, semantic, requestedBorder, out mask, out maskValue, borderType, borderValue);
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
        }

        // Clone the source's current value.
        public new MaskedBitmapEx CloneCurrentValue()
        {
            return (MaskedBitmapEx)base.CloneCurrentValue();
        }

        // Copy the source's current value.
        protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
        {
            base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
            // The cast requires sourceBitmap to be a MaskedBitmapEx; the copy gets the same
            // MaskHelper.
            MaskedBitmapEx maskedBitmapSource = (MaskedBitmapEx)sourceBitmap;
            MaskHelper = maskedBitmapSource.MaskHelper;
        }

        protected MaskedBitmapEx()
        {
        }

        public MaskedBitmapEx(BitmapSource source) : base(source)
        {
        }

        public new MaskedBitmapEx Clone()
        {
            return (MaskedBitmapEx)base.Clone();
        }
    }
}
