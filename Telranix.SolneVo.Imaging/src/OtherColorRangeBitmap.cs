/*
 * Holds the data for matching pixels against one picked color. The color is converted to Luv and
 * LCHuv through a 1×1 IPP image with inverse gamma. Two Falloffs are built: one from the color
 * tolerance and feather, one from the luma tolerance and feather. An invert flag is kept alongside
 * them.
 */
using Telranix.SolneVo.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging
{
    public class OtherColorRangeBitmap : ChainedBitmap
    {
        #region Fields

        Color _color;
        float _tolerance;
        float _feather;

        Luv _srcLuv;
        LCHuv _srcLCH;
        Falloff _colorFalloff;
        Falloff _lumaFalloff;
        bool _invert;

        #endregion

        #region Constructor

        public unsafe OtherColorRangeBitmap(
            BitmapSource source,
            Color color,
            double tolerance,
            double feather,
            double colorTolerance,
            double colorFeather,
            bool invert
            )
            : base(source)
        {
            _invert = invert;

            _tolerance = (float)tolerance;
            _feather = (float)feather;
            _color = color;

            IppImage srcImage = new IppImage(1, 1, IppFormat.Rgb32fAC1O4);
            IppImage dstImage = new IppImage(1, 1, IppFormat.Rgb32fAC1O4);
            Int32Rect rect = srcImage.Bounds;

            float* buf = (float*)srcImage.GetBuffer(0, 0);
            buf[0] = _color.R / 255f;
            buf[1] = _color.G / 255f;
            buf[2] = _color.B / 255f;
            IPP.GammaInv_32f_AC4IR(srcImage, srcImage.Stride, rect, 0f, 1f);
            IPP.RGBToLUV_32f_AC4R(srcImage, srcImage.Stride, dstImage, dstImage.Stride, rect);
            srcImage.Dispose();

            // The Luv values must be read before dstImage is disposed, since o points into its
            // buffer.
            float* o = (float*)dstImage.GetBuffer(0, 0);
            _srcLuv = new Luv(o[0], o[1], o[2]);
            dstImage.Dispose();

            _srcLCH = new LCHuv();
            ColorUtility.Luv2LCHuv(_srcLuv, ref _srcLCH);

            _colorFalloff = new Falloff((float)colorTolerance, (float)colorFeather);
            _lumaFalloff = new Falloff(_tolerance, _feather);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Gives the circular distance in degrees, from 0 to 180. For 350 and 10 it returns 20.
        /// </summary>
        float ColorDifference(float h1, float h2)
        {
            return 180f - System.Math.Abs(System.Math.Abs(h1 - h2) % 360f - 180f);
        }
        #endregion
    }
}
