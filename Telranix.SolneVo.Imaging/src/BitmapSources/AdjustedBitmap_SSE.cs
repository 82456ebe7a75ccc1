using System;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
 /// <summary>
 /// Hands the whole adjustment to SSE kernels, picked by pixel depth.
 /// </summary>
 public class AdjustedBitmap_SSE : ChainedBitmap
  {
    float _exposure = 0.0f;
    float _brightness = 0.0f;

    float _contrast = 0.0f;
    float _saturation = 0.0f;
    float _vibrance = 0.0f;

    double _shadow = 0.0;
    double _highlight = 0.0;
    double _temperature = 0.0;

    protected AdjustedBitmap_SSE() : base() { }

    public AdjustedBitmap_SSE(BitmapSource source, double exposure, double brightness, double contrast, double saturation, double vibrance, 
                              double shadow, double highlight, double temperature)
       : base(source)
    { 
      _exposure = (float)exposure;
      _brightness = (float)brightness;
      _contrast = (float)contrast;
      _saturation = (float)saturation;
      _vibrance = (float)vibrance;

      _shadow = shadow;
      _highlight = highlight;
      _temperature = temperature;
    }

    protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
      base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
      // Only 128 bpp float RGBA and 64 bpp are handled. Any other format throws
      // NotSupportedException after the base copy has already filled the buffer.
      switch (Format.BitsPerPixel)
      {
        case 128:
          {
            // Brightness is scaled by 5 before the kernel gets it. Shadow and temperature are not
            // passed on.
            SSE.Adjust_Rgba128F_SSE((byte*)buffer, sourceRect.Width, sourceRect.Height, stride, _exposure, _brightness * 5f, _contrast, _saturation, _vibrance, (float)_highlight);

            break;
          }
        case 64:
          {
            // At 64 bpp only exposure is applied.
            SSE.Adjust_Rgba64_SSE((byte*)buffer, sourceRect.Width, sourceRect.Height, stride, _exposure);
            
            break;
          }
        default:
          {
            throw new NotSupportedException();
          }
      }


    }
    #region Copy-on-write implementation

    /// <summary>
    ///     Creates a modifiable clone of this AdjustedBitmap, deep copying
    ///     the cached information about the current instance.
    /// </summary>
    public new AdjustedBitmap_SSE Clone()
    {
      return (AdjustedBitmap_SSE)base.Clone();
    }

    /// <summary>
    ///     Creates a modifiable clone of this <see cref="AdjustedBitmap"/>, 
    ///     making deep copies of this object's values. 
    ///     When copying dependency properties, this method copies resource references 
    ///     and data bindings (but they might no longer resolve) but not animations 
    ///     or their current values.
    /// </summary>
    public new AdjustedBitmap_SSE CloneCurrentValue()
    {
      return (AdjustedBitmap_SSE)base.CloneCurrentValue();
    }
    
    /// <summary>
    ///     Implementation of <see cref="System.Windows.Freezable.CloneCore(System.Windows.Freezable)">Freezable.CloneCore</see>.
    /// </summary>
    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);

      AdjustedBitmap_SSE adjSourceBitmap = (AdjustedBitmap_SSE)sourceBitmap;

      _exposure = adjSourceBitmap._exposure;
      _brightness = adjSourceBitmap._brightness;
      _saturation = adjSourceBitmap._saturation;
      _vibrance = adjSourceBitmap._vibrance;
      _contrast = adjSourceBitmap._contrast;
      _shadow = adjSourceBitmap._shadow;
      _highlight = adjSourceBitmap._highlight;
      _temperature = adjSourceBitmap._temperature;

    }
    #endregion
  }

}
