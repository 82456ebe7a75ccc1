/*
 * Corrects vignetting in place on 32-bit pixels. Each request copies the source pixels through the
 * base class, optionally converts them from sRGB to linear, and applies a radial correction
 * centred at CX, CY. It then optionally converts back. Both flags default to false, so sRGB input
 * yields sRGB output.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System;

namespace Telranix.SolneVo.Imaging
{
    public class AdobeVignetteCorrectedBitmap : ChainedBitmap
    {
        // ReSharper disable once InconsistentNaming
        private float FX, FY, CX, CY, K1, K2, K3;

        private bool _sourceIsLinear;
        private bool _isLinear;

        public AdobeVignetteCorrectedBitmap(BitmapSource source, double fx, double fy, double cx, double cy, double k1, double k2 = 0, double k3 = 0)
            : base(source)
        {
            // The conversion and correction routines below work on float four-channel pixels, so
            // other formats are rejected up front.
            if (!source.Format.Is32Bit()) throw new BadImageFormatException("This operation is restricted to 32-bit images.");

            // On a 6000x4000 source, fx 0.8 gives FX 4800 and cy 0.5 gives CY 2000.
            var scale = Math.Max(PixelWidth, PixelHeight);
            FX = (float)fx * scale;
            FY = (float)fy * scale;
            CX = (float)cx * PixelWidth;
            CY = (float)cy * PixelHeight;
            K1 = (float)k1;
            K2 = (float)k2;
            K3 = (float)k3;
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

            // The buffer holds only the requested rectangle, so conversions use it moved to the
            // origin. FixVignette gets the real top-left so the radius is measured in full-image
            // coordinates.
            var actual = sourceRect.OffsetTo(0, 0);

            if (!SourceIsLinear)
            {
                // Convert srgb to linear
                IPP.SRGBToRGB_32f_AC4IR(buffer, stride, actual);
            }

            IPP.FixVignette_32f_C4IR(buffer, stride,
                 sourceRect.TopLeft(), sourceRect.Size(),
                 FX, FY, CX, CY, K1, K2, K3, 0f);


            if (!IsLinear)
            {
                // reconversion from linear to srgb
                IPP.RGBToSRGB_32f_AC4IR(buffer, stride, actual);
            }
        }
    }
}
