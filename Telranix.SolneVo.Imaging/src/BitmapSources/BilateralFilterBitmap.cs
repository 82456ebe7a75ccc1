/*
 * Carries the settings of a bilateral filter stage in a bitmap chain: spatial and range sigmas
 * plus contrast, microcontrast, shadow and highlight amounts, all stored as floats. A pair of
 * helpers maps intensities into and out of an offset logarithmic scale. CopyCore carries every
 * setting and the CodePath over to clones, so a copied stage keeps the same parameters.
 */
using System;
using System.Runtime;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

using Telranix.SolneVo.Imaging;
using Math = System.Math;

/// <summary>
/// https://en.wikipedia.org/wiki/Bilateral_filter#Higher_dimensional_bilateral_filtering
/// http://stackoverflow.com/questions/20839386/insert-values-in-3d-accumulator-array-rather-than-set-in-java
/// </summary>
public class BilateralFilterBitmap : ChainedBitmap
{
    static readonly float Contrast = 0.1f;
    /// <summary>
    /// The offset and the factor normalise ln(v + 0.1) so that v = 0 maps to 0 and v = 1 maps to 1.
    /// The factor equals ln(1.1) - ln(0.1) = ln 11, about 2.398.
    /// </summary>
    static readonly float contrastLogOffset = (float)System.Math.Log(Contrast);
    static readonly float contrastLogFactor = (float)System.Math.Log(1 + Contrast) - contrastLogOffset;

    float _sigmaS;
    float _sigmaR;
    float _contrast;
    float _microcontrast;
    float _shadows;
    float _highlights;


    protected BilateralFilterBitmap()
    {
    }
    public BilateralFilterBitmap(BitmapSource source, double sigmaS = 16.0, double sigmaR = 0.1f, double contrast = 0.0, double microcontrast = 0.0, double shadows = 0.0, double highlights = 0.0) : base(source)
    {
        _sigmaS = (float)sigmaS;
        _sigmaR = (float)sigmaR;
        _contrast = (float)contrast;
        _microcontrast = (float)microcontrast;
        _shadows = (float)shadows;
        _highlights = (float)highlights;
    }

    private float to_log_space(float value)
    {
        return ((float)Math.Log(value + Contrast) - contrastLogOffset) / contrastLogFactor;
    }
    /// <summary>
    /// Exact inverse of to_log_space: it scales by the factor, adds the offset, exponentiates and
    /// subtracts Contrast, so 0 maps back to 0 and 1 back to 1.
    /// </summary>
    private float from_log_space(float value)
    {
        return (float)Math.Exp(value * contrastLogFactor + contrastLogOffset) - Contrast;
    }

    public new BilateralFilterBitmap Clone()
    {
        return (BilateralFilterBitmap)base.Clone();
    }

    public new BilateralFilterBitmap CloneCurrentValue()
    {
        return (BilateralFilterBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
        base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
        // The base state and the filter settings of the source are copied.
        BilateralFilterBitmap ToBilateralSource = (BilateralFilterBitmap)sourceBitmap;
        _sigmaS = ToBilateralSource._sigmaS;
        _sigmaR = ToBilateralSource._sigmaR;
        _contrast = ToBilateralSource._contrast;
        _microcontrast = ToBilateralSource._microcontrast;
        _shadows = ToBilateralSource._shadows;
        _highlights = ToBilateralSource._highlights;
        CodePath = ToBilateralSource.CodePath;
    }

    public CodePath CodePath { get; set; }
}
