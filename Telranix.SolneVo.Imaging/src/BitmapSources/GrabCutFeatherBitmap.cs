/*
 * Feathers a mask edge: stores a radius, a hair radius and an epsilon, reports a blur adjustment
 * where the mask helper needs one, and asks for a border as wide as the larger radius.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class GrabCutFeatherBitmap : MaskedBitmapEx
{
    public GrabCutFeatherBitmap(BitmapSource source, int radius, int hairRadius, double epsilon = 0.01) : base(source)
    {
        this.radius = radius;
        this.hairRadius = hairRadius;
        this.epsilon = (float)epsilon;
    }

    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
        var r = new List<LocalAdjustment>();
        // An empty list means the region needs no blur, either because no mask helper exists or
        // because it leaves the region unchanged.
        if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
        {
            r.Add(new LocalAdjustment { Region = sourceRect, Semantics = MaskSemantic.Blur });
        }
        return r;
    }

    /// <summary>
    /// Example: radius 4 and hairRadius 10 request a 10-pixel border.
    /// </summary>
    public override int DesiredBorder => Math.Max(radius, hairRadius);

    int radius, hairRadius;
    float epsilon;
}
