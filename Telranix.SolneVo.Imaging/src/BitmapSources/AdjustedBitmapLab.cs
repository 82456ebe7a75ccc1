/*
 * Applies white balance, exposure and a combined tone and colour pass to pixels produced by a
 * chained source. The constructor turns temperature and tint into one RGB matrix, using the given
 * colour space, and stores it with the other amounts. CopyPixelsCore lets the base fill the buffer
 * and linearises it only if the matrix or exposure needs it. It then always returns the buffer to
 * sRGB encoding and runs the tone pass if any tone amount is non-zero. IsLinear tells it whether
 * the incoming pixels are already linear.
 */
using System.Windows.Media;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  public class AdjustedBitmapLab : ChainedBitmap
  {
    float _exposure = 0.0f;
    float _brightness = 0.0f;
    float _contrast = 0.0f;
    float _procontrast = 0.0f;
    float _saturation = 0.0f;
    float _vibrance = 0.0f;

    float _shadows = 0.0f;
    float _highlights = 0.0f;
    float _darks = 0.0f;
    float _whites = 0.0f;

    float _temperature = 0.0f;
    float _tint = 0.0f; // RED/GREEN

    /// <summary>
    /// Stays identity unless temperature or tint is non-zero; CopyPixelsCore skips the colour twist
    /// while it is identity.
    /// </summary>
    ColorMatrix _tintMat = ColorMatrix.Identity;

    bool _linear = false;

    protected AdjustedBitmapLab() : base() 
    {
      _tintMat = ColorMatrix.Identity;
    }

    public AdjustedBitmapLab(BitmapSource source, ColorSpace cs, double temperature, double tint, double exposure, 
                             double brightness, double contrast, double procontrast, double saturation, double vibrance, double shadows, double highlights, double darks, double whites)
        : base(source)
    {
      _tintMat = ColorMatrix.Identity;

      _temperature = (float)temperature;
      _tint = (float)tint;

      _exposure = (float)exposure;
      _brightness = (float)brightness;
      _contrast = (float)contrast;
      _procontrast = (float)procontrast;
            _saturation = (float)saturation;
           _vibrance = (float)vibrance;

      _shadows = (float)shadows;
      _highlights = (float)highlights;
      _darks = (float)darks;
      _whites = (float)whites;

      // Builds a white-balance matrix. The reference white is moved in Lab, with b shifted by -50
      // per unit of temperature and a by -50 per unit of tint, so temperature 0.2 and tint 0.1
      // shift b by -10 and a by -5. The matrix maps RGB to XYZ, adapts from the shifted white back
      // to the reference white with Bradford, and returns to RGB.
      if (!_temperature.IsZero() || !_tint.IsZero())
      {
        XYZ wp = cs.Illuminant.GetRefWhite();//Luminosity to 100

        XYZ wtp = wp;
        Lab lab_p = new Lab();
        ColorUtility.XYZ2Lab(wtp, ref lab_p, wp);

        lab_p.b -= _temperature * 50;
        lab_p.a -= _tint * 50;

        ColorUtility.Lab2XYZ(lab_p, ref wtp, wp);

        _tintMat = cs.RGB2XYZ;
        _tintMat.Adaptation(wtp, wp, AdaptationMethod.Bradford);
        _tintMat.Append(cs.XYZ2RGB);
      }
    }

    /// <summary>
    /// Odds helpers for values between 0 and 1. InverseOdds(0.25) is 3, so Add(0.25, 0.5) = 1/(1 +
    /// 3·1) = 0.25, and Add(0.75, 0.75) = 1/(1 + 1/9) = 0.9. An input of 0 divides by zero in float
    /// arithmetic and yields infinity rather than an exception.
    /// </summary>
    private float InverseOdds(float a)
    {
      return (1.0f - a) / a;
    }
    private float Add(float x1, float x2)
    {
      return 1.0f / (1.0f + InverseOdds(x1) * InverseOdds(x2));
    }
    private float FromOddsProduct(float a, float b)
    {
      return 1.0f / (1.0f + a * b);
    }
    private float Subtract(float a, float b)
    {
      return FromOddsQuotient(InverseOdds(a), InverseOdds(b));
    }
    private float FromOddsQuotient(float a, float b)
    {
      return 1.0f / (1.0f + a * (1.0f / b));
    }
    private float FromOddsPower(float a, float b)
    {
      return 1.0f / (1.0f + (float)Math.Pow(a, b));
    }
    /// <summary>
    /// Power(0.25, 2) squares the inverse odds 3 to get 9 and returns 1/(1 + 9) = 0.1; a power of 1
    /// returns a unchanged.
    /// </summary>
    private float Power(float a, float b)
    {
      return 1.0f / (1.0f + (float)Math.Pow(InverseOdds(a), b));
    }

    public bool IsLinear
    {
      set { _linear = value; }
      get { return _linear; }
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
      base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
      Int32Rect rc = sourceRect.OffsetTo(0, 0);
      float br = Helpers.ColorHelper.sRgbToScRgb(0.5f);

      IntPtr buf = buffer;
      int step = stride;
      Int32Rect roi = rc;

      // Tracks whether buffer currently holds linear values, starting from IsLinear, so the
      // sRGB-to-linear conversion runs at most once.
      bool isLinear = _linear;

      if (!_tintMat.IsIdentity)
      {
        if (!isLinear)
        {
          SSE.SRGBToRGB_Rgb128F_Lut(buf, step, roi);
          isLinear = true;
        }
        SSE.ColorTwist_32f_C4IR(buf, step, roi, new XMMatrix3x3F(_tintMat));
      }

      if (!_exposure.IsZero())
      {
        if (!isLinear)
        {
          SSE.SRGBToRGB_Rgb128F_Lut(buf, step, roi);
          isLinear = true;
        }

        float exp = (float)Math.Pow(2.0, (double)_exposure);
        float[] exposures = { exp, exp, exp, exp };

        // Four equal gains scale every channel, the fourth included; exposure 1 doubles the values
        // and 0.5 multiplies them by about 1.414.
        IPP.MulC_32f_C4IR(exposures, buf, step, roi);
      }

      // From here the buffer is sRGB-encoded in every case, including input flagged as linear that
      // needed neither step above.
      if (isLinear)
      {
        SSE.RGBToSRGB_Rgb128F_Lut(buf, step, roi);
        isLinear = false;
      }


      // The tone pass runs only when one of these amounts is non-zero; otherwise the buffer stays
      // as the steps above left it.
      if (!_brightness.IsZero() ||
          !_contrast.IsZero() ||
          !_procontrast.IsZero() ||
          !_shadows.IsZero() ||
          !_highlights.IsZero() ||
          !_saturation.IsZero() ||
          !_vibrance.IsZero() ||
          !_darks.IsZero() ||
          !_whites.IsZero() ||
          !_brightness.IsZero())
      {
        IPP.Adjust_32f_AC4R(buf, step, buffer, stride, rc,
           _exposure, _brightness, _contrast, _procontrast, _shadows, _highlights,
          _darks, _whites, _saturation, _vibrance);
      }
    }

    #region Copy-on-write implementation

    /// <summary>
    ///     Creates a modifiable clone of this AdjustedBitmap, deep copying
    ///     the cached information about the current instance.
    /// </summary>
    public new AdjustedBitmapLab Clone()
    {
      return (AdjustedBitmapLab)base.Clone();
    }

    /// <summary>
    ///     Creates a modifiable clone of this <see cref="AdjustedBitmap"/>, 
    ///     making deep copies of this object's values. 
    ///     When copying dependency properties, this method copies resource references 
    ///     and data bindings (but they might no longer resolve) but not animations 
    ///     or their current values.
    /// </summary>
    public new AdjustedBitmapLab CloneCurrentValue()
    {
      return (AdjustedBitmapLab)base.CloneCurrentValue();
    }
    
    /// <summary>
    ///     Implementation of <see cref="System.Windows.Freezable.CloneCore(System.Windows.Freezable)">Freezable.CloneCore</see>.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

      AdjustedBitmapLab adjSourceBitmap = (AdjustedBitmapLab)sourceBitmap;

      _exposure = adjSourceBitmap._exposure;
      _brightness = adjSourceBitmap._brightness;
      _contrast = adjSourceBitmap._contrast;
      _procontrast = adjSourceBitmap._procontrast;
      _saturation = adjSourceBitmap._saturation;
      _vibrance = adjSourceBitmap._vibrance;

      _shadows = adjSourceBitmap._shadows;
      _highlights = adjSourceBitmap._highlights;
      _darks = adjSourceBitmap._darks;
      _whites = adjSourceBitmap._whites;

      _temperature = adjSourceBitmap._temperature;
      _tint = adjSourceBitmap._tint;

      // The matrix is copied rather than rebuilt because the colour space passed to the
      // constructor is not kept.
      _tintMat = adjSourceBitmap._tintMat;

      _linear = adjSourceBitmap._linear;
    }

    #endregion
  }
}
