/*
 * Builds a 4096-entry exposure curve from an exposure value and a shadow amount when the bitmap is
 * constructed. Positive exposure yields a black-and-white ramp, while zero or negative exposure
 * yields a tone curve; the curve is not rebuilt afterwards.
 */
using System.Windows.Media.Imaging;
using System;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class ExposureBitmap : ChainedBitmap
{
    private double _exp;
    private double _shadow;
    private dng_1d_table R_ExpCurve;
    private dng_1d_table R_ExpShadowCurve;
    private dng_1d_table R_Gamma8;

    protected ExposureBitmap()
    {
        R_ExpCurve = new dng_1d_table(4096);
        R_ExpShadowCurve = new dng_1d_table(4096);
        R_Gamma8 = new dng_1d_table(4096);
    }

    public ExposureBitmap(BitmapSource source, double exp, double shadow) : base(source)
    {
        R_ExpCurve = new dng_1d_table(4096);
        R_ExpShadowCurve = new dng_1d_table(4096);
        R_Gamma8 = new dng_1d_table(4096);
        _exp = exp;
        _shadow = shadow;
        const double rgbWhiteXYZG_0 = 1.0;
        const double amount = 1.0;
        double s = _exp;
        if (s > 0.0)
        {
            // The white point halves per stop: exposure 1 gives 0.5 and exposure 2 gives 0.25.
            // Black is shadow times 0.001, so a shadow of 5 gives 0.005, and black is capped at
            // 99% of white so that black stays below white.
            double white = 1.0 / Math.Pow(2.0, Math.Max(0.0, s));
            double black = _shadow * rgbWhiteXYZG_0 * amount * 0.001;
            black = Math.Min(black, 0.99 * white);
            dng_function_exposure_ramp ramp = new dng_function_exposure_ramp(white, black, black);
            R_ExpCurve.Initialize(ramp);
            return;
        }
        // Zero exposure also lands here.
        dng_function_exposure_tone tone = new dng_function_exposure_tone(s);
        R_ExpCurve.Initialize(tone);
    }

    public new ExposureBitmap Clone()
    {
        return (ExposureBitmap)base.Clone();
    }

    public new ExposureBitmap CloneCurrentValue()
    {
        return (ExposureBitmap)base.CloneCurrentValue();
    }

    /// <summary>
    /// Copies _exp and _shadow and shares the exposure curve table built from them.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        ExposureBitmap exposureBitmap = (ExposureBitmap)sourceBitmap;
        _exp = exposureBitmap._exp;
        _shadow = exposureBitmap._shadow;
        R_ExpCurve = exposureBitmap.R_ExpCurve;
    }
}
