/*
 * Recolors a bitmap as its pixels are pulled from the source. The chained base first copies the
 * requested pixels into the caller's buffer, then one in-place IPP.Colorize1_32f_AC4IR pass
 * applies the stored hue and saturation, with an option to keep luminosity.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class ColorizedBitmap : ChainedBitmap
    {
        #region Constructors

        /// <summary>
        /// Hue and saturation arrive as double and are narrowed to float once, for the native call.
        /// </summary>
        public ColorizedBitmap(BitmapSource source, double hue, double saturation, bool preserveLuminosity)
            : base(source)
        {
            _hue = (float)hue;
            _saturation = (float)saturation;
            _preserveLuminosity = preserveLuminosity;
        }

        #endregion

        #region M:CopyPixelsCore(Int32Rect,IntPtr,Int32,Int32)

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // The buffer starts at the requested rectangle's corner, so the rect is moved to the
            // origin. For example, (10,20,100,50) becomes (0,0,100,50).
            IPP.Colorize1_32f_AC4IR(buffer, stride, sourceRect.OffsetTo(0, 0), _hue, _saturation, _preserveLuminosity);
        }

        #endregion

        #region F:_hue

        private float _hue;

        #endregion

        #region F:_saturation

        private float _saturation;

        #endregion

        #region F:_preserveLuminosity

        private bool _preserveLuminosity;

        #endregion
    }
}
