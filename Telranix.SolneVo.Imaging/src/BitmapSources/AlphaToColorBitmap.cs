/*
 * Post-processes each requested rectangle in place with ImageAlphaToColor_Rgba128F after the base
 * has filled the buffer. CopyCore adds no state of its own, so clones need only the base copy.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
  public class AlphaToColorBitmap : ChainedBitmap
  {
    protected AlphaToColorBitmap() : base() { }

    public AlphaToColorBitmap(BitmapSource source)
      : base(source)
    {
    }

    protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
    {
      base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
      // The size comes from sourceRect because the buffer holds only that rectangle, starting at
      // its origin.
      Int32Size size = new Int32Size(sourceRect.Width, sourceRect.Height);

      SSE.ImageAlphaToColor_Rgba128F(buffer, stride, ref size);
    }

    #region Copy-on-write implementation
    public new AlphaToColorBitmap Clone()
    {
      return (AlphaToColorBitmap)base.Clone();
    }

    public new AlphaToColorBitmap CloneCurrentValue()
    {
      return (AlphaToColorBitmap)base.CloneCurrentValue();
    }

    protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
    {
      base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
    }
    #endregion
  }
}
