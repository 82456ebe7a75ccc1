/*
 * Applies contrast, optionally varied by a mask, to pixels copied from the source. After the base
 * copy, CopyPixelsCore looks up a contrast mask for the rectangle, adds its weight to the global
 * amount and calls the IPP contrast routine in place. GetLocalAdjustments reports the same
 * rectangle when the mask helper says the mask is not identity there.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class ContrastedBitmap : MaskedBitmapEx
    {
        private float _contrast;
        private AlphaChannelUsage _alphaChannelUsage;

        public override string ToString()
        {
            return $"{GetType().Name} ({_contrast:F2})";
        }

        public ContrastedBitmap(BitmapSource source, double contrast)
            : base(source)
        {
            _contrast = (float)contrast;
        }

        public AlphaChannelUsage AlphaChannelUsage
        {
            get { return _alphaChannelUsage; }
            set { _alphaChannelUsage = value; }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Work is skipped only when there is no mask and the global contrast is zero; if a
            // mask is present, the filter still runs at zero contrast.
            if (!TryGetMask(sourceRect, MaskSemantic.Contrast, out IppImage? mask, out float maskWeight) && _contrast.IsZero())
            {
                return;
            }

            Int32Rect bounds = sourceRect.OffsetTo(0, 0);
            // The mask weight shifts the global amount, and the sum is held to [-1, 1]: 0.8 plus
            // 0.5 gives 1.0.
            float contrast = (_contrast + maskWeight).Clamp(-1F, 1F);

            // The AC4 variant is chosen only when the caller opted in and the output format has
            // alpha; otherwise all four channels go through the C4 call.
            if ((AlphaChannelUsage == AlphaChannelUsage.UseAlphaChannel) && Format.HasAlpha())
            {
                // When there is no mask, null is passed with a stride of 0.
                IPP.Contrast_32f_AC4IR(buffer, stride, bounds, contrast, mask, mask?.Stride ?? 0);
            }
            else
            {
                IPP.Contrast_32f_C4IR(buffer, stride, bounds, contrast, mask, mask?.Stride ?? 0);
            }
        }

        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> result = new();

            // A null MaskHelper makes this comparison false, so an empty list is returned.
            // Otherwise a single entry covering the whole rectangle is added when the mask is not
            // identity there.
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Contrast) == false)
            {
                result.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Contrast });
            }

            return result;
        }
    }
}
