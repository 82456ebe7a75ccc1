/*
 * Holds a gamma amount and two approximating tone curves for a chained bitmap. The constructor
 * stores the gamma value, and CopyCore carries it into clones. The class adds no CopyPixelsCore
 * override of its own.
 */
using System;
using System.Linq;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  public class ApproximatedGammaBitmap : ChainedBitmap
  {
    float _gamma = 0.0f;

    protected ApproximatedGammaBitmap() : base() { }

    public ApproximatedGammaBitmap(System.Windows.Media.Imaging.BitmapSource source, double gamma)
      : base(source)
    {
      _gamma = (float)gamma;
    }

    /// <summary>
    /// Piecewise-linear curve through (0,0), (0.0625,0.25), (0.125,0.375), (0.5,0.75) and (1,1),
    /// clamped to 0 below and 1 above; for example, 0.3 maps to 0.375 + 0.175 = 0.55.
    /// </summary>
    private float ToneCurveSrgb(float a)
    {
      const float x1 = 0.0625f;
      const float x2 = 0.125f;
      const float x3 = 0.5f;
      const float x4 = 1f;

      float b;

      if (a < 0)
      {
        b = 0.0f;
      }
      else if (a < x1)
      {
        b = 4f * a;
      }
      else if (a < x2)
      {
        b = 0.25f + 2f * (a - x1);
      }
      else if (a < x3)
      {
        b = 0.375f + 1f * (a - x2);
      }
      else if (a < x4)
      {
        b = 0.75f + 0.5f * (a - x3);
      }
      else
      {
        b = 1.0f;
      }

      return b;
    }

    /// <summary>
    /// Rational curve with a small toe: inputs up to 0.004 map to 0, and 1 maps to about 0.84, with
    /// the output approaching 1 only as the input grows.
    /// </summary>
    private float ToneCurveProPhoto(float a)
    {
      float b = Math.Max(0.0f, a - 0.004f);
      return (b * (6.2f * b + 0.5f)) / (b * (6.2f * b + 1.7f) + 0.06f);
    }

    #region Copy-on-write implementation
    public new ApproximatedGammaBitmap Clone()
    {
      return (ApproximatedGammaBitmap)base.Clone();
    }

    public new ApproximatedGammaBitmap CloneCurrentValue()
    {
      return (ApproximatedGammaBitmap)base.CloneCurrentValue();
    }


    /// <summary>
    ///     Implementation of <see cref="System.Windows.Freezable.CloneCore(System.Windows.Freezable)">Freezable.CloneCore</see>.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

      ApproximatedGammaBitmap adjSourceBitmap = (ApproximatedGammaBitmap)sourceBitmap;

      _gamma = adjSourceBitmap._gamma;
    }
    #endregion
  }
}
