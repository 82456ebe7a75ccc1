using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.Helpers;
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging.Primitives
{
    using ColorHelper = Telranix.SolneVo.Imaging.Helpers.ColorHelper;
    /// <summary>
    /// Represents a pixel of RGBA with 32-bit float IEEE precision in the range of [0, 1] in the scRGB color space.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PixelRgba128F : IFormattable
    {
        /// <summary>
        /// The Red.
        /// </summary>
        internal float _r;

        /// <summary>
        /// The Green.
        /// </summary>
        internal float _g;

        /// <summary>
        /// The Blue.
        /// </summary>
        internal float _b;

        /// <summary>
        /// The Alpha.
        /// </summary>
        internal float _a;

        #region Public Methods

        /// <summary>
        /// Initializes a new <see cref="PixelRgba128F"/> struct.
        /// </summary>
        /// <param name="r">Parameter r specifies the red value.</param>
        /// <param name="g">Parameter g specifies the green value.</param>
        /// <param name="b">Parameter b specifies the blue value.</param>
        /// <param name="a">Parameter a specifies the alpha value.</param>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public PixelRgba128F(float r, float g, float b, float a)
        {
            _r = r;
            _g = g;
            _b = b;
            _a = a;
        }

        /// <summary>
        /// Initializes a new <see cref="PixelRgba128F"/> struct.
        /// </summary>
        /// <param name="l">Parameter l specifies the luminance value.</param>
        /// <param name="a">Parameter a specifies the alpha value.</param>
        public PixelRgba128F(float l, float a)
        {
            // Grey value: all three colour channels take the same value, and alpha is kept
            // separate.
            _r = _g = _b = l;
            _a = a;
        }

        /// <summary>
        /// Initializes a new <see cref="PixelRgba128F"/> struct.
        /// </summary>
        /// <param name="value">Parameter value specifies the red, green, blue and alpha value.</param>
        public PixelRgba128F(float value)
        {
            // The same value goes into alpha as well, so new PixelRgba128F(0.5f) is half grey at
            // half opacity, not an opaque grey.
            _r = _g = _b = _a = value;
        }

        /// <summary>
        /// Initializes a new <see cref="PixelRgba128F"/> struct.
        /// </summary>
        /// <param name="values">Parameter values specifies the red, green, blue and alpha value.</param>
        public PixelRgba128F(float[] values)
        {
            // The array needs at least four elements in r, g, b, a order. Elements past index 3
            // are ignored. A null array throws NullReferenceException and a shorter array throws
            // IndexOutOfRangeException.
            _r = values[0];
            _g = values[1];
            _b = values[2];
            _a = values[3];
        }

        /// <summary>
        /// Offset the pixel by the specified values.
        /// </summary>
        /// <param name="deltaR">Parameter deltaR specifies the offset value of the red channel.</param>
        /// <param name="deltaG">Parameter deltaG specifies the offset value of the green channel.</param>
        /// <param name="deltaB">Parameter deltaB specifies the offset value of the blue channel.</param>
        /// <param name="deltaA">Parameter deltaA specifies the offset value of the alpha channel.</param>
        public void Offset(float deltaR, float deltaG, float deltaB, float deltaA)
        {
            // This changes the instance in place. Called on a copy, such as one returned by a
            // property or indexer, it changes only that copy. No clamping is done, so channels can
            // leave [0, 1].
            _r += deltaR;
            _g += deltaG;
            _b += deltaB;
            _a += deltaA;
        }

        /// <summary>
        /// operator + add operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator + (PixelRgba128F point1, PixelRgba128F point2)
        {
            // Channels are added independently with no clamping, so two opaque pixels give A = 2.
            return new PixelRgba128F(point1._r + point2._r, point1._g + point2._g, point1._b + point2._b, point1._a + point2._a);
        }

        /// <summary>
        /// operator + add operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="s">Parameter s specifies the specified <see cref="float"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator + (PixelRgba128F point1, float s)
        {
            // The scalar is applied to alpha too, so adding 0.1 to an opaque pixel gives A = 1.1.
            return new PixelRgba128F(point1._r + s, point1._g + s, point1._b + s, point1._a + s);
        }

        /// <summary>
        /// Add operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns> 
        public static PixelRgba128F Add(PixelRgba128F point1, PixelRgba128F point2)
        {
            return point1 + point2;
        }

        /// <summary>
        /// operator - subtract operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator - (PixelRgba128F point1, PixelRgba128F point2)
        {
            // Alpha is subtracted as well, so subtracting two opaque pixels gives A = 0.
            return new PixelRgba128F(point1._r - point2._r, point1._g - point2._g, point1._b - point2._b, point1._a - point2._a);
        }

        /// <summary>
        /// operator - subtract operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="s">Parameter s specifies the specified <see cref="float"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator - (PixelRgba128F point1, float s)
        {
            // The scalar is applied to alpha too, and results are not clamped, so channels can go
            // below 0.
            return new PixelRgba128F(point1._r - s, point1._g - s, point1._b - s, point1._a - s);
        }

        /// <summary>
        /// Subtract operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F Subtract(PixelRgba128F point1, PixelRgba128F point2)
        {
            return point1 - point2;
        }

        /// <summary>
        /// operator * multiply operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator * (PixelRgba128F point1, PixelRgba128F point2)
        {
            // This multiplies channel by channel, alpha included. With inputs in [0, 1] the result
            // stays in [0, 1].
            return new PixelRgba128F(point1._r * point2._r, point1._g * point2._g, point1._b * point2._b, point1._a * point2._a);
        }

        /// <summary>
        /// operator * multiply operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="s">Parameter s specifies the specified <see cref="float"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator * (PixelRgba128F point1, float s)
        {
            // Scaling also scales alpha. Multiplying an opaque pixel by 0.5 gives A = 0.5, not a
            // darker opaque pixel.
            return new PixelRgba128F(point1._r * s, point1._g * s, point1._b * s, point1._a * s);
        }

        /// <summary>
        /// Multiply operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F Multiply(PixelRgba128F point1, PixelRgba128F point2)
        {
            return point1 * point2;
        }

        /// <summary>
        /// operator / divide operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator / (PixelRgba128F point1, PixelRgba128F point2)
        {
            // This is float division per channel, so a zero channel in the divisor gives infinity,
            // or NaN for 0 / 0, instead of throwing.
            return new PixelRgba128F(point1._r / point2._r, point1._g / point2._g, point1._b / point2._b, point1._a / point2._a);
        }

        /// <summary>
        /// operator / divide operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="s">Parameter s specifies the specified <see cref="float"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F operator / (PixelRgba128F point1, float s)
        {
            // Alpha is divided too. When s is 0, every channel becomes infinity or NaN, and no
            // exception is raised.
            return new PixelRgba128F(point1._r / s, point1._g / s, point1._b / s, point1._a / s);
        }

        /// <summary>
        /// Divide operation.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <param name="point2">Parameter point2 specifies the specified <see cref="PixelRgba128F"/> object.</param>
        /// <returns>Return value specifies new <see cref="PixelRgba128F"/> object.</returns>
        public static PixelRgba128F Divide(PixelRgba128F point1, PixelRgba128F point2)
        {
            return point1 / point2;
        }

        /// <summary>
        /// operator == Compare.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the first <see cref="PixelRgba128F"/> to compare.</param>
        /// <param name="point2">Parameter point2 specifies the second <see cref="PixelRgba128F"/> to compare.</param>
        /// <returns>Return value specifies a value indicating whether two <see cref="PixelRgba128F"/> is equal.</returns>
        public static bool operator == (PixelRgba128F point1, PixelRgba128F point2)
        {
            // This uses IEEE comparison, so a pixel holding NaN in any channel is never equal to
            // itself here. The static Equals below uses float.Equals, which treats NaN as equal to
            // NaN, so the two can disagree.
            return point1._r == point2._r && point1._g == point2._g && point1._b == point2._b && point1._a == point2._a;
        }

        /// <summary>
        /// operator != Compare.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the first <see cref="PixelRgba128F"/> to compare.</param>
        /// <param name="point2">Parameter point2 specifies the second <see cref="PixelRgba128F"/> to compare.</param>
        /// <returns>Return value specifies a value indicating whether two <see cref="PixelRgba128F"/> is not equal.</returns>
        public static bool operator != (PixelRgba128F point1, PixelRgba128F point2)
        {
            // This is defined through == and so inherits its IEEE handling of NaN.
            return !(point1 == point2);
        }

        /// <summary>
        /// Operator == Compare.
        /// </summary>
        /// <param name="point1">Parameter point1 specifies the first <see cref="PixelRgba128F"/> to compare.</param>
        /// <param name="point2">Parameter point2 specifies the second <see cref="PixelRgba128F"/> to compare.</param>
        /// <returns>Return value specifies a value indicating whether two <see cref="PixelRgba128F"/> is equal.</returns>
        public static bool Equals(PixelRgba128F point1, PixelRgba128F point2)
        {
            // Each channel is compared with float.Equals rather than ==, so NaN channels compare
            // as equal. The chain stops at the first channel that differs.
            if (point1._r.Equals(point2._r))
            {
                if (point1._g.Equals(point2._g))
                {
                    if (point1._b.Equals(point2._b))
                    {
                        return point1._a.Equals(point2._a);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Equals function description.
        /// </summary>
        /// <param name="o">Parameter o specifies the <see cref="object"/> to compare.</param>
        /// <returns>Return value specifies a value indicating whether this instance and a specified <see cref="object"/> represent the same type and value. </returns>
        public override bool Equals(object o)
        {
            // Any other type, or a boxed null, returns false without unboxing. The unbox below is
            // only reached when o is a PixelRgba128F.
            if ((null == o) || !(o is PixelRgba128F))
            {
                return false;
            }
            PixelRgba128F v = (PixelRgba128F)o;
            return Equals(this, v);
        }

        /// <summary>
        /// Equals function description.
        /// </summary>
        /// <param name="value">Parameter value specifies the <see cref="PixelRgba128F"/> to compare.</param>
        /// <returns>Return value specifies a value indicating whether this instance and a specified <see cref="PixelRgba128F"/> represent the same type and value. </returns>
        public bool Equals(PixelRgba128F value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// GetHashCode description.
        /// </summary>
        /// <returns>Return value specifies a hash code for the current <see cref="PixelRgba128F"/>.</returns>
        public override int GetHashCode()
        {
            // The channel hashes are combined with XOR, which ignores channel order. Pixels whose
            // channels are the same values in a different order therefore always collide, for
            // example (1,0,0,1) and (0,1,0,1).
            return R.GetHashCode() ^ G.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode();
        }

        /// <summary Annotation="RWU_Trans">
        /// ToString method description.
        /// </summary>
        /// <returns>Return value specifies a string consisting of four numbers separated by the separator string defined by the current culture</returns>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public override string ToString()
        {
            return ToString(null /* format string */, null /* format provider */);
        }

        /// <summary Annotation="RWU_Trans">
        /// ToString method description.
        /// </summary>
        /// <param name="provider">Parameter provider specifies the format information about this <see cref="PixelRgba128F"/>.</param>
        /// <returns>Return value specifies a string consisting of four numbers separated by the separator string defined by provider.</returns>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public string ToString(IFormatProvider provider)
        {
            return ToString(null /* format string */, provider);
        }

        /// <summary Annotation="RWU_Trans">
        /// ToString method description.
        /// </summary>
        /// <param name="format">string type specifies the format that defines how the elements are formatted.</param>
        /// <param name="provider">Parameter provider specifies the <see cref="IFormatProvider"/>.</param>
        /// <returns>Return value specifies the string representation of this <see cref="PixelRgba128F"/>.</returns>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ToString(format, provider);
        }

        internal string ToString(string format, IFormatProvider provider)
        {
            // The separator depends on the provider so that it does not clash with the decimal
            // mark of cultures that write numbers with a comma.
            char separator = TokenizerHelper.GetNumericListSeparator(provider);
            // The format text is spliced into each placeholder, so a null format gives "{1:}" and
            // every channel prints in its default form. Index 0 is the separator and indices 1 to
            // 4 are the channels, so the output always reads red, green, blue, alpha.
            return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + "}", separator, _r, _g, _b, _a);
        }

        public static PixelRgba128F FromRgba(byte r, byte g, byte b, byte a)
        {
            // Only the colour channels pass through the sRGB-to-scRGB conversion. Alpha is not
            // gamma-encoded and is scaled linearly, so a = 128 gives 128 / 255 ≈ 0.502 and a = 255
            // gives exactly 1.
            return new PixelRgba128F(
                ColorHelper.sRgbToScRgb(r),
                ColorHelper.sRgbToScRgb(g),
                ColorHelper.sRgbToScRgb(b),
                a / 255f
            );
        }

        public PixelBgra32 AsBgra32()
        {
            // The float channels are passed as they are. Any range handling for values outside [0,
            // 1] is up to PixelBgra32.FromScRgb.
            return PixelBgra32.FromScRgb(_r, _g, _b, _a);
        }

        /// <summary>
        /// The setters do no range checks. Any float, including NaN or values outside [0, 1], is
        /// stored as given.
        /// </summary>
        public float R {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _r; }

            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _r = value; }
        }

        public float G {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _g; }

            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _g = value; }
        }

        public float B {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _b; }

            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _b = value; }
        }

        public float A {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get { return _a; }

            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set { _a = value; }
        }

        /// <summary>
        /// These are luminance weights applied to the linear scRGB channels. They sum to 1, so
        /// white (1,1,1) gives 1 and pure red (1,0,0) gives 0.2126. Alpha does not take part.
        /// </summary>
        public float L { get { return _r * 0.2126f + _g * 0.7152f + _b * 0.0722f; } }

        /// <summary>
        /// This computes exactly the same weighted sum as L, so the two properties always return
        /// the same value.
        /// </summary>
        public float Intensity { get { return _r * 0.2126f + _g * 0.7152f + _b * 0.0722f; } }

        /// <summary>
        /// Alpha is included alongside the colour channels, so an opaque pixel (A = 1) with colour
        /// channels below 1 still returns the smallest colour channel. A transparent pixel (A = 0)
        /// returns at most 0.
        /// </summary>
        public float Minimun { get { return Math.Min(Math.Min(_r, _g), Math.Min(_b, _a)); } }

        /// <summary>
        /// Alpha is included here as well, so any opaque pixel returns at least 1 even when all
        /// colour channels are darker.
        /// </summary>
        public float Maximum { get { return Math.Max(Math.Max(_r, _g), Math.Max(_b, _a)); } }

        #endregion
    }
}
