/*
 * Builds a mask from how closely colors match one picked color. Falloff maps a distance to a
 * weight: 1 up to a start point, then a Gaussian decay, and 0 beyond a set length. HueFalloff
 * measures that distance around a circular hue scale. The ColorRangeBitmap constructor turns the
 * picked color into Luv, LCHuv and HSB. It then shifts the requested hue and saturation limits by
 * the picked color's own values and derives a luma falloff, a hue falloff and the range's center
 * color. CopyPixelsCore hands each requested rectangle to ComputeRangeMask.
 */
using Telranix.SolneVo.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace Telranix.SolneVo.Imaging
{
    public class Falloff
    {
        #region Constructors

        protected Falloff() { }

        public Falloff(float radius, float feather)
        {
            Init(radius, feather);
        }

        #endregion

        #region Fields

        protected float _start;
        protected float _length;
        protected float _sigma;

        #endregion

        #region Methods

        /// <summary>
        /// Feather 0 gives _start = radius and _length = 0, a hard cutoff at radius. For radius 30
        /// and feather 0.5, f1 = 0.5, _start = 30 × 0.6625 = 19.875, f2 = 39.75 and _length =
        /// 19.875.
        /// </summary>
        protected void Init(float radius, float feather)
        {
            float f1 = 1f - feather;
            float f2 = radius * (1f + 0.65f * feather);

            _start = radius * (-0.65f * f1 * f1 + 1.65f * f1);
            _length = f2 - _start;

            // Dividing by 2.355 makes _length the Gaussian's full width at half maximum. _sigma
            // keeps the precomputed -1/(2σ²), so Eval needs only one multiply before Exp.
            float sigma = _length / 2.355f;
            _sigma = -0.5f / (sigma * sigma);
        }

        public virtual float Eval(float x)
        {
            float f = x - _start;

            if (f <= 0f)
                return 1f;

            if (f >= _length)
                return 0f;

            return (float)System.Math.Exp(f * f * _sigma);
        }

        /// <summary>
        /// Measures the distance between x and g. Because Eval(float) is virtual, a subclass
        /// override also handles this distance.
        /// </summary>
        public virtual float Eval(float x, float g)
        {
            return Eval(System.Math.Abs(x - g));
        }
        #endregion
    }

    public class HueFalloff : Falloff
    {
        #region Methods

        /// <summary>
        /// Gives the circular distance between two hues on a circle of circumference _hueMax, in
        /// the range 0 to _hueMax/2. With _hueMax 1, 0.9 and 0.1 are 0.2 apart, not 0.8.
        /// </summary>
        float ColorDifference(float H1, float H2)
        {
            return _halfHueMax - System.Math.Abs(System.Math.Abs(H1 - H2) % _hueMax - _halfHueMax);
        }


        float center;
        float _hueMax;
        float _halfHueMax;

        #endregion

        #region Constructor

        public HueFalloff(float hue1, float hue2, float feather, float hueMax = 1f)
        {
            // These must be set before ColorDifference runs on the next line, because it reads
            // _hueMax and _halfHueMax.
            _hueMax = hueMax;
            _halfHueMax = hueMax * 0.5f;

            // For hues 0.2 and 0.4 the radius is 0.1 and the center is 0.3. A negative result of %
            // is wrapped back into the range 0 to _hueMax.
            float radius = ColorDifference(hue1, hue2) * 0.5f;
            center = (System.Math.Min(hue1, hue2) + radius) % _hueMax;

            if (center < 0f)
                center += _hueMax;

            Init(radius, feather);
        }

        public override float Eval(float hue)
        {
            return base.Eval(ColorDifference(hue, center));
        }

        #endregion
    }


    public partial class ColorRangeBitmap : ChainedBitmap
    {
        #region Fields

        Color _color;
        float _startH;
        float _endH;
        float _startS;
        float _endS;
        float _softness;
        float _hueCenter;
        float _saturationCenter;
        float _addU;
        float _addV;

        Luv _srcLuv;
        LCHuv _srcLCH;
        Falloff _lumaFalloff;
        float _gradient;
        float _saturationRange;
        HueFalloff _hueFalloff;
        HSB _srcHsb;
        float _epsilon;

        #endregion

        #region Constructor

        public unsafe ColorRangeBitmap(
            BitmapSource source,
            Color color,
            double minHue,
            double maxHue,
            double minSaturation,
            double maxSaturation,
            double smoothness
            )
            : base(source)
        {
            // _epsilon serves as the feather for both the luma falloff and the hue falloff.
            _epsilon = (float)smoothness / 30;

            _color = color;

            // A 1×1 float image pushes the single color through IPP's inverse gamma over 0 to 1
            // and then RGB-to-Luv. The result pointer must be read before dstImage is disposed.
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

            float* o = (float*)dstImage.GetBuffer(0, 0);
            _srcLuv = new Luv(o[0], o[1], o[2]);
            dstImage.Dispose();

            _srcLCH = new LCHuv();
            ColorUtility.Luv2LCHuv(_srcLuv, ref _srcLCH);

            _lumaFalloff = new Falloff(30f, _epsilon);

            // The degree limits are divided by 360 and then offset by the picked color's HSB hue
            // and saturation. For hue 0.5 with -36 and 36 degrees, this gives 0.4 to 0.6,
            // _gradient 0.2 and _hueCenter 0.5.
            _startH = (float)minHue / 360f;
            _endH = (float)maxHue / 360f;
            _startS = (float)minSaturation;
            _endS = (float)maxSaturation;
            _softness = (float)smoothness / 360f;

            float r = _color.R / 255f;
            float g = _color.G / 255f;
            float b = _color.B / 255f;

            HSB srcHsb = new HSB();
            RGB rgb = new RGB(r, g, b);

            ColorUtility.RgbToHsb(rgb, ref srcHsb);
            _srcHsb = srcHsb;

            _startH += srcHsb.Hue;
            _endH += srcHsb.Hue;
            _startS += srcHsb.Saturation;
            _endS += srcHsb.Saturation;

            _hueFalloff = new HueFalloff(_startH, _endH, _epsilon);

            _gradient = ColorDifference(_endH, _startH);
            _saturationRange = _endS - _startS;

            _hueCenter = _startH + _gradient * 0.5f;
            _saturationCenter = _startS + _saturationRange * 0.5f;

            // _hueCenter is already in turns, so it is passed on as is.
            ColorUtility.HsbToRgb(new HSB(_hueCenter, _saturationCenter, srcHsb.Brightness), ref rgb);

            // These are the JPEG-style Cb and Cr chroma values of the range's center color, with a
            // 0.5 offset. For gray they come out at 0.5.
            _addU =
                -0.168736f * rgb.Red -
                0.331264f * rgb.Green +
                0.5f * rgb.Blue + 0.5f;
            _addV =
                0.5f * rgb.Red -
                0.418688f * rgb.Green -
                0.081312f * rgb.Blue + 0.5f;
        }
        #endregion

        #region Methods

        float ColorDifference(float h1, float h2)
        {
            return 0.5f - System.Math.Abs(System.Math.Abs(h1 - h2) % 1f - 0.5f);
        }

        /// <summary>
        /// These apply the same circular distance with periods of 360 degrees and 2π.
        /// </summary>
        float ColorDifferenceDegrees(float h1, float h2)
        {
            return 180f - System.Math.Abs(System.Math.Abs(h1 - h2) % 360f - 180f);
        }

        float ColorDifferenceRadians(float h1, float h2)
        {
            return (float)(System.Math.PI - System.Math.Abs(System.Math.Abs(h1 - h2) % (System.Math.PI * 2f) - System.Math.PI));
        }

        protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
        {
            ComputeRangeMask(sourceRect, buffer, bufferSize, stride);
        }
        #endregion
    }
}
