/*
 * Produces a tone-adjusted copy of a masked source bitmap when pixels are requested. The
 * constructor stores the adjustment amounts as floats. CopyPixelsCore lets the base fill the
 * buffer and then edits it in place: it applies a single uniform gain when Basic is set, and
 * otherwise wraps a masked exposure and saturation pass in a round trip through sRGB encoding.
 * GetLocalAdjustments asks the same MaskHelper which mask semantics vary over a region. CopyCore
 * carries every field, flags included, into clones so that a clone renders the same way.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  public class AdjustedBitmap : MaskedBitmapEx
  {
    /// <summary>
    /// Adjustment amounts, narrowed from the constructor's doubles and carried over to clones by
    /// CopyCore; all of them stay 0 when the protected constructor is used.
    /// </summary>
    float _exposure = 0.0f;
    float _brightness = 0.0f;
    float _shadows = 0.0f;
    float _highlights = 0.0f;
    float _contrast = 0.0f;
    float _clarity = 0.0f;
    float _saturation = 0.0f;
    float _vibrancy = 0.0f;

    float _blackPoint = 0.0f;
    float _temperature = 0.0f;
    float _tint = 0.0f;
    float _blacks = 0.0f;
    float _whites = 0.0f;

    bool mIsLab = false; // output LAB or RGB

    public bool IsLab 
    { 
      set { mIsLab = value; } 
      get { return mIsLab; } 
    }

    int _showMask = 0; // 0 - orig, 1 - mask

    public int ShowMask
    {
      set { _showMask = value; }
      get { return _showMask; }
    }

    int _power = 0;

    public int Power
    {
      set { _power = value; }
      get { return _power; }
    }

    bool _local = false;

    public bool Local
    {
      set { _local = value; }
      get { return _local; }
    }

    bool _basic = false;

    /// <summary>
    /// When true, CopyPixelsCore applies only the uniform gain derived from the brightness amount
    /// and skips both the masked pass and the colour conversions.
    /// </summary>
    public bool Basic
    {
      set { _basic = value; }
      get { return _basic; }
    }

     protected AdjustedBitmap() : base() { }

     /// <summary>
     /// Temperature and tint are optional and default to 0; the other amounts must be supplied and
     /// are stored without range checks.
     /// </summary>
     public AdjustedBitmap(BitmapSource source, double exposure, double brightness, double shadows, double highlights, double contrast, double clarity, double saturation, double vibrancy, double blacks, double whites, double blackPoint, double temperature=0.0, double tint=0.0)
       : base(source)
    { 
      _exposure = (float)exposure;
      _brightness = (float)brightness;
      _shadows = (float)shadows;
      _highlights = (float)highlights;
      _contrast = (float)contrast;
      _clarity = (float)clarity;
      _saturation = (float)saturation;
      _vibrancy = (float)vibrancy;
      _blackPoint = (float)blackPoint;

      _temperature = (float)temperature;
      _tint = (float)tint;

      _blacks = (float)blacks;
      _whites = (float)whites;
    }


    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
      // The base call runs first, and every step below then rewrites buffer in place.
      base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
      // The buffer holds just the requested rectangle, so the region to process is the same size
      // moved to the origin; a request at (100, 50) of 64×32 becomes (0, 0, 64, 32).
      Int32Rect rc = sourceRect.OffsetTo(0, 0);
      Int32Size size = new Int32Size(sourceRect.Width, sourceRect.Height);

      if (Basic)
      {
        // The brightness amount is read as stops: 1 gives a gain of 2, -1 gives 0.5, and 0 gives
        // 1, which leaves pixels unchanged.
        float exp = (float)Math.Pow(2.0, (double)_brightness);
        // There is one gain per colour channel; the fourth channel of each pixel has no entry in
        // this array.
        float[] gains = { exp, exp, exp };

        IPP.MulC_32f_AC4IR(gains, buffer, stride, rc);
        // Returning here skips the masked pass and the ProPhoto/sRGB round trip.
        return;
      }

      // Each parameter pairs a base amount with an optional mask region for one adjustment.
      AdjustParameter expos = new AdjustParameter();
      AdjustParameter bright = new AdjustParameter();
      AdjustParameter shadow = new AdjustParameter();
      AdjustParameter high = new AdjustParameter();
      AdjustParameter contrast = new AdjustParameter();
      AdjustParameter clarity = new AdjustParameter();
      AdjustParameter sat = new AdjustParameter();

      // Without a MaskHelper, no mask is queried and the mask fields keep their AdjustParameter
      // defaults.
      if (MaskHelper != null)
      {
        //query mask ROI
        MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Exposure, out expos.MaskBuffer, out expos.MaskStride);
        MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Clarity, out clarity.MaskBuffer, out clarity.MaskStride);
        MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Brightness, out bright.MaskBuffer, out bright.MaskStride);
        MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Contrast, out contrast.MaskBuffer, out contrast.MaskStride);
        MaskHelper.GetMaskRoi(sourceRect, MaskSemantic.Saturation, out sat.MaskBuffer, out sat.MaskStride);
      }

      expos.BaseValue = _exposure;
      bright.BaseValue = _brightness;
      shadow.BaseValue = _shadows;
      high.BaseValue = _highlights;
      contrast.BaseValue = _contrast;
      clarity.BaseValue = _clarity;
      sat.BaseValue = _saturation;

      // Exposure and saturation, each with its mask pointer and row step, are the two values
      // handed by reference to Adjust_32f_C4R.
      MaskedValue valueExp = new MaskedValue()
      {
        value = expos.BaseValue,
        pMask = expos.MaskBuffer,
        maskStep = expos.MaskStride
      };
      MaskedValue valueSat = new MaskedValue()
      {
        value = sat.BaseValue,
        pMask = sat.MaskBuffer,
        maskStep = sat.MaskStride
      };

      // Adjust_32f_C4R works on sRGB-encoded values, so the ProPhoto pixels are first turned into
      // linear sRGB and then given the sRGB curve. XMMatrix3x3F works on row vectors like
      // ColorMatrix, the transpose of dng_matrix, so the dng matrices go in column-major order.
      XMMatrix3x3F mat =  new XMMatrix3x3F(dng_matrices.ProPhotoRGBToSRGB.ToColumnMajorArray32());
      SSE.ColorTwist_32f_C4IR(buffer, stride, rc, mat);
      SSE.RGBToSRGB_Rgb128F_Lut(buffer, stride, rc);

      // Source and destination are the same buffer and stride, so the adjustment happens in place.
      IPP.Adjust_32f_C4R(buffer, stride, buffer, stride, size, ref valueExp, ref valueSat);

      // Undoes the two conversions in reverse order, curve first and matrix second, so the buffer
      // returns to the ProPhoto-based encoding it held before the adjustment.
      SSE.SRGBToRGB_Rgb128F_Lut(buffer, stride, rc);
      XMMatrix3x3F rmat = new XMMatrix3x3F(dng_matrices.SRGBToProPhotoRGB.ToColumnMajorArray32());

      SSE.ColorTwist_32f_C4IR(buffer, stride, rc, rmat);
    }

    #region Copy-on-write implementation

    /// <summary>
    ///     Creates a modifiable clone of this AdjustedBitmap, deep copying
    ///     the cached information about the current instance.
    /// </summary>
    public new AdjustedBitmap Clone()
    {
      return (AdjustedBitmap)base.Clone();
    }

    /// <summary>
    ///     Creates a modifiable clone of this <see cref="AdjustedBitmap"/>, 
    ///     making deep copies of this object's values. 
    ///     When copying dependency properties, this method copies resource references 
    ///     and data bindings (but they might no longer resolve) but not animations 
    ///     or their current values.
    /// </summary>
    public new AdjustedBitmap CloneCurrentValue()
    {
      return (AdjustedBitmap)base.CloneCurrentValue();
    }



    /// <summary>
    ///     Implementation of <see cref="System.Windows.Freezable.CloneCore(System.Windows.Freezable)">Freezable.CloneCore</see>.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
      // The base copies its own state first; the cast then throws InvalidCastException if
      // sourceBitmap is not an AdjustedBitmap.
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

      AdjustedBitmap adjSourceBitmap = (AdjustedBitmap)sourceBitmap;

      _exposure = adjSourceBitmap._exposure;
      _brightness = adjSourceBitmap._brightness;
      _shadows = adjSourceBitmap._shadows;
      _highlights = adjSourceBitmap._highlights;
      _contrast = adjSourceBitmap._contrast;
      _clarity = adjSourceBitmap._clarity;
      _saturation = adjSourceBitmap._saturation;
      _vibrancy = adjSourceBitmap._vibrancy;

      _blackPoint = adjSourceBitmap._blackPoint;
      _temperature = adjSourceBitmap._temperature;
      _tint = adjSourceBitmap._tint;
      _blacks = adjSourceBitmap._blacks;
      _whites = adjSourceBitmap._whites;

      // The flags are copied as well, so a clone keeps the Basic path, the Lab output choice, the
      // mask display mode, the power and the local setting.
      mIsLab = adjSourceBitmap.mIsLab;
      _showMask = adjSourceBitmap._showMask;
      _power = adjSourceBitmap._power;
      _local = adjSourceBitmap._local;
      _basic = adjSourceBitmap._basic;
    }
    #endregion

    

    /// <summary>
    /// Returns one entry per mask semantic whose mask is not identity over sourceRect, each entry
    /// covering the whole rectangle, in a fixed order from exposure to temperature. The list is
    /// empty, not null, when there is no MaskHelper or every mask is identity. If only the contrast
    /// and saturation masks vary, the result holds exactly those two entries, contrast first.
    /// </summary>
    public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
    {
      List<LocalAdjustment> adjustments = new List<LocalAdjustment>();
      if (MaskHelper != null)
      {
        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Exposure) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Exposure });
        }

        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Brightness) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Brightness });
        }
        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Contrast) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Contrast });
        }
        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Clarity) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Clarity });
        }
        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Shadows) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Shadows });
        }
        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Highlights) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Highlights });
        }
        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Saturation) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Saturation });
        }
        if (MaskHelper.IsIdentity(sourceRect, MaskSemantic.Temperature) == false)
        {
          adjustments.Add(new LocalAdjustment() { Region = sourceRect, Semantics = MaskSemantic.Temperature });
        }
      }

      return adjustments;
    }

  }
}
