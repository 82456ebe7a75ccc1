/*
 * Reports a single red-eye correction adjustment covering the whole requested region, but only
 * when the mask helper says the mask is not an identity there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class RedEyeCorrectedBitmapV10 : MaskedBitmapEx
    {
        protected RedEyeCorrectedBitmapV10() { }

        public RedEyeCorrectedBitmapV10(BitmapSource source) : base(source) { }

        public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
        {
            List<LocalAdjustment> adjustments = new List<LocalAdjustment>();

            // Comparing with false means a null MaskHelper, where the expression is null, is
            // treated like an identity mask and yields an empty list.
            if (MaskHelper?.IsIdentity(sourceRect, MaskSemantic.RedEyeCorrection) == false)
            {
                adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.RedEyeCorrection });
            }

            return adjustments;
        }
    }
}
