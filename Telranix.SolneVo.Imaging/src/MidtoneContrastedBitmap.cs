/*
 * Adjusts midtone contrast of pixels copied from the source, combining a global amount with an
 * optional mask looked up for the requested rectangle. GetLocalAdjustments reports that rectangle
 * whenever the mask helper says the midtone-contrast mask is not identity there.
 */
using Telranix.SolneVo.Imaging.BitmapSources;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public class MidtoneContrastedBitmap : MaskedBitmapEx
    {
        private float _contrast;

        public override string ToString()
        {
            return $"{GetType().Name} ({_contrast:F2})";
        }

        public MidtoneContrastedBitmap(BitmapSource source, double contrast)
            : base(source)
        {
            _contrast = (float)contrast;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Returns early only when no mask exists and the global amount is zero; a mask alone
            // is enough to run the filter.
            if (!TryGetMask(sourceRect, MaskSemantic.MidtoneContrast, out IppImage? mask, out float maskWeight) && _contrast.IsZero())
            {
                return;
            }

            Int32Rect bounds = sourceRect.OffsetTo(0, 0);
            // The amount plus the mask weight is held to [-1, 1]: -0.7 plus -0.6 gives -1.
            float contrast = (_contrast + maskWeight).Clamp(-1F, 1F);

            // Unlike ContrastedBitmap there is no opt-in setting; the AC4 variant follows the
            // format's alpha alone.
            if (Format.HasAlpha())
            {
                IPP.MidtoneContrast_32f_AC4IR(buffer, stride, bounds, contrast, mask, mask?.Stride ?? 0);
            }
            else
            {
                IPP.MidtoneContrast_32f_C4IR(buffer, stride, bounds, contrast, mask, mask?.Stride ?? 0);
            }
        }

        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> result = new();

            // A null MaskHelper yields an empty list.
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.MidtoneContrast) == false)
            {
                result.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.MidtoneContrast });
            }

            return result;
        }
    }
}
