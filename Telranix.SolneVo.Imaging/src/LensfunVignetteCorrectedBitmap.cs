/*
 * Corrects vignetting in place on 32-bit pixels. After the base class copies the requested source
 * pixels, the flags decide whether they are converted from sRGB before the radial correction and
 * back to sRGB afterwards. Both default to false.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;

namespace Telranix.SolneVo.Imaging
{
    public class LensfunVignetteCorrectedBitmap : ChainedBitmap
    {
        // ReSharper disable once InconsistentNaming
        private float FFX, FFY, FCX, FCY, FK1, FK2, FK3;

        private bool _sourceIsLinear;
        private bool _isLinear;

        public LensfunVignetteCorrectedBitmap(BitmapSource source, double fx, double fy, double cx, double cy, double k1, double k2 = 0, double k3 = 0)
            : base(source)
        {
            // Float four-channel routines do the conversions and the correction, so any non-32-bit
            // source is rejected here.
            if (!source.Format.Is32Bit()) throw new BadImageFormatException("This operation is restricted to 32-bit images.");

            // Focal lengths scale by the longer side and the centre by each side: a 6000x4000
            // source with fx 0.8 and cx 0.5 gives FFX 4800 and FCX 3000.
            var scale = Math.Max(PixelWidth, PixelHeight);
            FFX = (float)fx * scale;
            FFY = (float)fy * scale;
            FCX = (float)cx * PixelWidth;
            FCY = (float)cy * PixelHeight;
            FK1 = (float)k1;
            FK2 = (float)k2;
            FK3 = (float)k3;
        }

        public Boolean SourceIsLinear
        {
            get { return _sourceIsLinear; }
            set { _sourceIsLinear = value; }
        }

        public Boolean IsLinear
        {
            get { return _isLinear; }
            set { _isLinear = value; }
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // Colour conversions address the buffer from its own origin because it holds only the
            // requested rectangle.
            var actual = sourceRect.OffsetTo(0, 0);
            // Darkening is corrected in linear light, so sRGB input is converted here; the result
            // is converted to sRGB after unless IsLinear asks for linear output.
            if (!SourceIsLinear)
            {
                // Convert srgb to linear
                IPP.SRGBToRGB_32f_AC4IR(buffer, stride, actual);
            }

            // The real top-left is passed so the radius from FCX, FCY is measured in full-image
            // coordinates.
            IPP.FixVignette_32f_C4IR(buffer, stride,
                 sourceRect.TopLeft(), sourceRect.Size(),
                 FFX, FFY, FCX, FCY, FK1, FK2, FK3, 0f);


            if (!IsLinear)
            {
                // reconversion from linear to srgb
                IPP.RGBToSRGB_32f_AC4IR(buffer, stride, actual);
            }

        }
    }
}
