/*
 * Recolours pixels through a hue/saturation map in LUV space. The source region is copied into a
 * temporary float image and made linear with inverse gamma. It is then converted to LUV in the
 * output buffer and mapped in place. Finally it is converted back to RGB in the temporary image
 * and re-gamma'd into the buffer.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media.Effects;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class LCHuvBitmap : ChainedBitmap
    {
        dng_hue_sat_map lchuvMap;

        /// <summary>
        /// Constructor for attached properties.
        /// </summary>
        protected LCHuvBitmap() { }

        public LCHuvBitmap(BitmapSource source, dng_hue_sat_map map)
            : base(source)
          {
            this.lchuvMap = map;
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
          // The temporary image alternates with the output buffer so each colour conversion reads
          // from one and writes to the other. It is disposed at the end.
          IppImage inputData = new IppImage(Source, sourceRect, 0);
          var rect = sourceRect.OffsetTo(0, 0);
          IPP.GammaInv_32f_AC4IR(inputData, inputData.Stride, rect, 0, 1);
          IPP.RGBToLUV_32f_AC4R(inputData, inputData.Stride, buffer, stride, rect);
          lchuvMap.ApplyTest_32f_C4R(buffer, stride, rect);
          IPP.LUVToRGB_32f_AC4R(buffer, stride, inputData, inputData.Stride, rect);
          IPP.GammaFwd_32f_AC4R(inputData, inputData.Stride, buffer, stride, rect, 0, 1);
          inputData.Dispose();
      }
  }
}
