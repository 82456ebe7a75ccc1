/*
 * Recolors a chained source using two hue–saturation pairs. The base fills the buffer from the
 * source, then IPP.Colorize2_32f_AC4IR works on it in place with both pairs and the luminosity
 * flag.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class DoubleColorizedBitmap : ChainedBitmap
    {
        #region Constructors

        /// <summary>
        /// Leaves every hue and saturation at 0 and the luminosity flag false.
        /// </summary>
        protected DoubleColorizedBitmap()
        { }

        /// <summary>
        /// The doubles are narrowed to float once here instead of on each pixel request.
        /// </summary>
        public DoubleColorizedBitmap(BitmapSource source, double hue1, double saturation1, double hue2, double saturation2, bool preserveLuminosity)
            : base(source)
        {
            _hue1 = (float)hue1;
            _saturation1 = (float)saturation1;
            _hue2 = (float)hue2;
            _saturation2 = (float)saturation2;
            _preserveLuminosity = preserveLuminosity;
        }

        #endregion

        #region M:CopyPixelsCore(Int32Rect,IntPtr,Int32,Int32)

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // The buffer begins at the requested rectangle's corner, so the rect is shifted to the
            // origin before the in-place pass.
            IPP.Colorize2_32f_AC4IR(buffer, stride, sourceRect.OffsetTo(0, 0), _hue1, _saturation1, _hue2, _saturation2, _preserveLuminosity);
        }

        #endregion

        #region F:_hue1

        private float _hue1;

        #endregion

        #region F:_saturation1

        private float _saturation1;

        #endregion

        #region F:_hue2

        private float _hue2;

        #endregion

        #region F:_saturation2

        private float _saturation2;

        #endregion

        #region F:_preserveLuminosity

        private bool _preserveLuminosity;

        #endregion
    }
}
