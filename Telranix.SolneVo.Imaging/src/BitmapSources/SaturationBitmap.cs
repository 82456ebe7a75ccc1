/*
 * Applies a saturation change to each tile after the base copy, scaling it by the saturation mask
 * where one exists. The global amount and the mask weight are added and clamped, then handed to an
 * IPP routine that works in place on the buffer. GetLocalAdjustments reports which mask semantics
 * are active for a region.
 */
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class SaturationBitmap : MaskedBitmapEx
    {
        /// <summary>
        /// Lets derived types construct an instance without a source or amounts.
        /// </summary>
        protected SaturationBitmap() { }

        public SaturationBitmap(BitmapSource source, double saturation, double vibrance = 0.0)
          : base(source)
        {
            _saturation = (float) saturation;
            _vibrance = (float) vibrance;
        }

        float _saturation;
        float _vibrance;

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            IppImage imgMask;
            float maskWeight;
            // Without a saturation mask and with a zero amount there is nothing to change, so the
            // buffer keeps the copied pixels.
            if (!TryGetMask(sourceRect, MaskSemantic.Saturation, out imgMask, out maskWeight)
                && _saturation.IsZero())
                return;

            Int32Rect workRectInImage = sourceRect.OffsetTo(0, 0);
            // The sum is clamped to [-1, 1]: saturation 0.8 with mask weight 0.5 gives 1.3, which
            // becomes 1.0.
            float f = (_saturation + maskWeight).Clamp(-1.0f, 1.0f);

            // Formats with alpha use the AC4 variant; without a mask, a zero pointer and zero
            // stride are passed.
            if (Format.HasAlpha())
                IPP.Saturation_32f_AC4IR(buffer, stride, workRectInImage, f, imgMask ?? IntPtr.Zero, imgMask?.Stride ?? 0);
            else
                IPP.Saturation_32f_C4IR(buffer, stride, workRectInImage, f, imgMask ?? IntPtr.Zero, imgMask?.Stride ?? 0);
        }


        /// <summary>
        /// Up to two entries come back, saturation first and then vibrance, each only when
        /// MaskHelper exists and reports that mask as not identity.
        /// </summary>
        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> result = new List<LocalAdjustment>();
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Saturation) == false)
                result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Saturation });
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Vibrance) == false)
                result.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Vibrance });
            return result;
        }

    }
}
