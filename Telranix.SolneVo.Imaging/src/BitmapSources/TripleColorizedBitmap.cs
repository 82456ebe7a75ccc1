/*
 * Recolors a chained source using three hue–saturation pairs. The base fills the buffer from the
 * source, then IPP.Colorize3_32f_AC4IR rewrites it in place with all three pairs and the
 * luminosity flag.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class TripleColorizedBitmap : ChainedBitmap
    {
        #region Constructors

        /// <summary>
        /// Leaves all six hue and saturation values at 0 and the luminosity flag false.
        /// </summary>
        protected TripleColorizedBitmap()
        { }

        /// <summary>
        /// The six doubles are narrowed to float once here, for the native call.
        /// </summary>
        public TripleColorizedBitmap(BitmapSource source, double hue1, double saturation1, double hue2, double saturation2, double hue3, double saturation3, bool preserveLuminosity)
            : base(source)
        {
            _hue1 = (float)hue1;
            _saturation1 = (float)saturation1;
            _hue2 = (float)hue2;
            _saturation2 = (float)saturation2;
            _hue3 = (float)hue3;
            _saturation3 = (float)saturation3;
            _preserveLuminosity = preserveLuminosity;
        }

        #endregion

        #region M:CopyPixelsCore(Int32Rect,IntPtr,Int32,Int32)

        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);

            // The buffer starts at the requested rectangle's top-left corner, so the rect is moved
            // to the origin. For example, (5,5,40,30) becomes (0,0,40,30).
            IPP.Colorize3_32f_AC4IR(buffer, stride, sourceRect.OffsetTo(0, 0), _hue1, _saturation1, _hue2, _saturation2, _hue3, _saturation3, _preserveLuminosity);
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

        #region F:_hue3

        private float _hue3;

        #endregion

        #region F:_saturation3

        private float _saturation3;

        #endregion

        #region F:_preserveLuminosity

        private bool _preserveLuminosity;

        #endregion
    }
}
