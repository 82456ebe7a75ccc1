using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
    public partial class ColorRangeBitmap
    {
        public override PixelFormat Format => PixelFormats.Bgra32;

        /// <summary>
        /// Writes the range mask as gray, opaque 32-bit pixels: 255 where a pixel's hue lies in the
        /// hue range and its saturation in the saturation range, fading by the falloffs outside.
        /// The source is read as Bgra32.
        /// </summary>
        private unsafe void ComputeRangeMask(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            var bgra = Source.Format == PixelFormats.Bgra32
                ? Source
                : new FormatConvertedBitmap(Source, PixelFormats.Bgra32, null, 0);
            bgra.CopyPixels(sourceRect, buffer, bufferSize, stride);

            var saturationFalloff = new Falloff(_saturationRange * 0.5f, _epsilon);
            var hsb = new HSB();
            for (int y = 0; y < sourceRect.Height; y++)
            {
                byte* p = (byte*)buffer + y * stride;
                for (int x = 0; x < sourceRect.Width; x++, p += 4)
                {
                    ColorUtility.RgbToHsb(new RGB(p[2] / 255f, p[1] / 255f, p[0] / 255f), ref hsb);
                    float weight = _hueFalloff.Eval(hsb.Hue) * saturationFalloff.Eval(hsb.Saturation, _saturationCenter);
                    byte v = (byte)(System.Math.Clamp(weight, 0f, 1f) * 255f + 0.5f);
                    p[0] = p[1] = p[2] = v;
                    p[3] = 255;
                }
            }
        }
    }
}
