/*
 * Holds a precise flag for a linear-to-sRGB chain stage, which clones copy, and provides the
 * scalar sRGB encoding curve.
 */
using System;
using System.Runtime;
using System.Windows;
using System.Windows.Media.Imaging;

using static System.Math;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class LinearToSRgbBitmap : ChainedBitmap
{
    bool _precise;

    protected LinearToSRgbBitmap()
    {
    }

    public LinearToSRgbBitmap(BitmapSource source, bool precise) : base(source)
    {
        _precise = precise;
    }

    public CodePath CodePath { get; set; }
    

    /// <summary>
    /// Piecewise sRGB encoding clamped to [0, 1]. Below 0.0031308 the curve is linear with slope
    /// 12.92; above it, it is a 1/2.4 power with offset. For example, 0.5 encodes to about 0.735
    /// and 0.002 to about 0.0258.
    /// </summary>
    public static float ScRgbTosRgb(float val)
    {
        if (val <= 0)
            return 0.0f;
        if (val <= 0.0031308f)
            return val * 12.92f;

        if (val < 1.0)
            return 1.055f * (float)Pow(val, 1 / 2.4) - 0.055f;
        return 1.0f;
    }

    public new LinearToSRgbBitmap Clone()
    {
        return (LinearToSRgbBitmap)base.Clone();
    }

    public new LinearToSRgbBitmap CloneCurrentValue()
    {
        return (LinearToSRgbBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        LinearToSRgbBitmap sourceTypedBitmap = (LinearToSRgbBitmap)sourceBitmap;
        this._precise = sourceTypedBitmap._precise;    
    }
}
