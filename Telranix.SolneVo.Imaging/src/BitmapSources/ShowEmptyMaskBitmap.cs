/*
 * Copies the source pixels through the base class, then marks the region's mask over them in red.
 * It uses the per-pixel mask when one exists and a single uniform mask value otherwise. If no mask
 * is found, the copied pixels are left as they are. GetLocalAdjustments reports the region under
 * the None semantic when its mask is not an identity.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Bitmap that overlays its mask in red on a source bitmap.
    /// </summary>
    public class ShowEmptyMaskBitmap : MaskedBitmapEx
    {
        protected ShowEmptyMaskBitmap()
        {
        }

        public ShowEmptyMaskBitmap(BitmapSource source)
            : base(source)
        {
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Get mask
            if (!TryGetMask(sourceRect, MaskSemantic.None, out var mask, out var maskValue))
            {
                return;
            }

            // The buffer holds only the requested rectangle, so the region is rebased to the
            // origin before the in-place IPP calls.
            var offsetSourceRect = sourceRect.OffsetTo(0, 0);
            if (mask != null)
            {
                IPP.RedMask_32f_AC4IMR(buffer, stride, offsetSourceRect, mask, mask.Stride);
            }
            else
            {
                IPP.RedMask_32f_AC4IR(buffer, stride, offsetSourceRect, maskValue);
            }
        }

        #region ILocalAdjustments Members
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            var adjustments = new List<LocalAdjustment>();

            // A missing MaskHelper yields null, which is not false, so no adjustment is reported.
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.None) == false)
            {
                adjustments.Add(new

    LocalAdjustment
{ Region = sourceRect, Semantics = MaskSemantic.None });
}

            return adjustments;
        }
        #endregion
    }
}
