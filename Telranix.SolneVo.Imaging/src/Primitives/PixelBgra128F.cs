using System;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.Primitives;

using ColorHelper = Telranix.SolneVo.Imaging.Helpers.ColorHelper;
    /// <summary>
    /// Float BGRA pixel whose colour channels are linear and whose alpha is carried along by
    /// arithmetic, unlike the RGB float pixel.
    /// </summary>
    public struct PixelBgra128F :  IFormattable
    {
        /// <summary>
        /// Blue 32f 0.0f .. 1.0f
        /// </summary>
        public float B;

        /// <summary>
        /// Green 32f 0.0f .. 1.0f
        /// </summary>
        public float G;

        /// <summary>
        /// Red 32f 0.0f .. 1.0f
        /// </summary>
        public float R;

        /// <summary>
        /// Alpha 32f
        /// </summary>
        public float A;

        /// <summary>
        /// Create PixelBgra128
        /// </summary>
        /// <param name="r">red 32f 0.0f .. 1.0f in LinearRgb</param>
        /// <param name="g">green 32f 0.0f .. 1.0f in LinearRgb</param>
        /// <param name="b">blue 32f 0.0f .. 1.0f in LinearRgb</param>
        /// <param name="a">alpha 32f 0.0f .. 1.0f</param>
        public PixelBgra128F(float r, float g, float b, float a)
        {
            this.B = b;
            this.G = g;
            this.R = r;
            this.A = a;
        }

        /// <summary>
        /// Builds a gray pixel with luminance l and the given alpha.
        /// </summary>
        public PixelBgra128F(float l, float a) {
            this.B = l;
            this.G = l;
            this.R = l;
            this.A = a;
        }

        /// <summary>
        /// Gray PixelBgra128F is calculated as 0.2125 * R + 0.7154 * G + 0.0721 * B
        /// </summary>
        public float L
        {
            // Luminance weights sum to 1, so a gray pixel yields its own level.
            get { return R * 0.2125f + G * 0.7154f + B * 0.0721f; }
            set { R = G = B = value;}
        }

        /// <summary>
        /// Convert PixelBgra32 to PixelBgra128
        /// </summary>
        /// <param name="point">PixelBgra32 to convert</param>
        /// <returns>PixelBgra128</returns>
        public static explicit operator PixelBgra128F(PixelBgra32 point) {
            // Colour channels are decoded from sRGB to linear while alpha is only scaled. For
            // example, A = 128 gives about 0.502.
            return new PixelBgra128F(ColorHelper.sRgbToScRgb(point.R), ColorHelper.sRgbToScRgb(point.G), ColorHelper.sRgbToScRgb(point.B), point.A / 255.0f);
        }

        /// <summary>
        /// Add one pixel to another
        /// </summary>
        /// <param name="point1">PixelScRgb to add to</param>
        /// <param name="point2">PixelScRgb to add. This is the PixelScRgb which is added</param>
        /// <returns>Pixel obtained by adding pixel2 to pixel 1</returns>
        public static PixelBgra128F operator +(PixelBgra128F point1, PixelBgra128F point2)
        {
            return new PixelBgra128F(point1.R + point2.R, point1.G + point2.G, point1.B + point2.B, point1.A + point2.A);
        }

        /// <summary>
        /// Substract one pixel from another
        /// </summary>
        /// <param name="point1">PixelScRgb to substract from</param>
        /// <param name="point2">PixelScRgb to substract. This is the PixelScRgb which is removed</param>
        /// <returns>Pixel obtained by substracting pixel2 from pixel 1</returns>
        public static PixelBgra128F operator -(PixelBgra128F point1, PixelBgra128F point2)
        {
            return new PixelBgra128F(point1.R - point2.R, point1.G - point2.G, point1.B - point2.B, point1.A - point2.A);
        }

        /// <summary>
        /// Multiply 2 pixel together
        /// </summary>
        /// <param name="point1">First pixel to multiply</param>
        /// <param name="point2">Second pixel to multiply</param>
        /// <returns>Multiplication of the pixels</returns>
        public static PixelBgra128F operator *(PixelBgra128F point1, PixelBgra128F point2)
        {
            return new PixelBgra128F(point1.R * point2.R, point1.G * point2.G, point1.B * point2.B, point1.A * point2.A);
        }

        /// <summary>
        /// Divide 2 pixel together (numerator then denominator)
        /// </summary>
        /// <param name="point1">First pixel to divide</param>
        /// <param name="point2">Second pixel to divide</param>
        /// <returns>Division of the pixels (pixel1 / pixel2)</returns>
        public static PixelBgra128F operator /(PixelBgra128F point1, PixelBgra128F point2)
        {
            return new PixelBgra128F(point1.R / point2.R, point1.G / point2.G, point1.B / point2.B, point1.A / point2.A);
        }

        /// <summary>
        /// Multiply one pixel by a color
        /// </summary>
        /// <param name="point">Pixel to multiply</param>
        /// <param name="coefficient">Value to multiply</param>
        /// <returns>Multiplication of the pixel by the color</returns>
        public static PixelBgra128F operator *(PixelBgra128F point, float coefficient)
        {
            // Alpha is scaled along with the colour, so multiplying by 0.5 also halves opacity.
            return new PixelBgra128F(point.R * coefficient, point.G * coefficient, point.B * coefficient, point.A * coefficient);
        }

        /// <summary>
        /// Divide one pixel by a color
        /// </summary>
        /// <param name="point">Pixel to divide</param>
        /// <param name="coefficient">Color to divide</param>
        /// <returns>Division of the pixel by the color</returns>
        public static PixelBgra128F operator /(PixelBgra128F point, float coefficient)
        {
            // A zero coefficient gives infinities, or NaN for zero channels, rather than an
            // exception.
            return new PixelBgra128F(point.R / coefficient, point.G / coefficient, point.B / coefficient, point.A / coefficient);
        }

        public static PixelBgra128F Lerp(PixelBgra128F point1, PixelBgra128F point2, float alpha)
        {
            return new PixelBgra128F(point1.R + (point2.R - point1.R) * alpha,
                                    point1.G + (point2.G - point1.G) * alpha,
                                    point1.B + (point2.B - point1.B) * alpha,
                                    point1.A + (point2.A - point1.A) * alpha);
        }

        /// <summary>
        /// Moves colour towards a gray level and keeps point1's alpha unchanged. alpha here is the
        /// blend weight, not opacity.
        /// </summary>
        public static PixelBgra128F Lerp(PixelBgra128F point1, float gray, float alpha)
        {
            return new PixelBgra128F(point1.R + (gray - point1.R) * alpha,
                                    point1.G + (gray - point1.G) * alpha,
                                    point1.B + (gray - point1.B) * alpha, point1.A);
        }


        /// <summary>
        /// Compare 2 pixels
        /// </summary>
        /// <param name="point1">First pixel to compare</param>
        /// <param name="point2">Second pixel to compare</param>
        /// <returns>True if the 2 pixels are exactly the same</returns>
        public static bool operator ==(PixelBgra128F point1, PixelBgra128F point2)
        {
            // All four channels, including alpha, must match. With ==, NaN never compares equal.
            return point1.R == point2.R && point1.G == point2.G && point1.B == point2.B && point1.A == point2.A;
        }

        /// <summary>
        /// Compare 2 pixels
        /// </summary>
        /// <param name="point1">First pixel to compare</param>
        /// <param name="point2">Second pixel to compare</param>
        /// <returns>True if the 2 pixels are different</returns>
        public static bool operator !=(PixelBgra128F point1, PixelBgra128F point2)
        {
            return !(point1 == point2);
        }



        /// <summary>
        /// Compare 2 pixels (equivalent to ==)
        /// </summary>
        /// <param name="point1">First pixel to compare</param>
        /// <param name="point2">Second pixel to compare</param>
        /// <returns>True if the 2 pixels are exactly the same</returns>
        public static bool Equals(PixelBgra128F point1, PixelBgra128F point2)
        {

            // float.Equals treats NaN as equal to NaN, unlike ==.
            return point1.R.Equals(point2.R) && point1.G.Equals(point2.G) && point1.B.Equals(point2.B) && point1.A.Equals(point2.A);
        }

        /// <summary>
        /// Compare two pixels
        /// </summary>
        /// <param name="o">Object that must be Pixel</param>
        /// <returns>True if the 2 pixels are the same</returns>
        public override bool Equals(object o)
        {
            if ((null == o) || !(o is PixelBgra128F))
            {
                return false;
            }
            return PixelBgra128F.Equals(this, (PixelBgra128F)o);
        }

        /// <summary>
        /// Compare two pixels
        /// </summary>
        /// <param name="value">Pixel to compare to this</param>
        /// <returns>True if the 2 pixels are the same</returns>
        public bool Equals(PixelBgra128F value)
        {
            return PixelBgra128F.Equals(this, value);
        }

        /// <summary>
        /// Get HashCode of a pixel
        /// </summary>
        /// <returns>Hashcode of this pixel</returns>
        public override int GetHashCode()
        {
            int hash;

            hash = R.GetHashCode() ^ B.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode();
            return (hash);
        }


        /// <summary>
        /// ToString
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            return ConvertToString(null /* format string */, null /* format provider */);
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <param name="provider">Format provider</param>
        /// <returns>string</returns>
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null /* format string */, provider);
        }

        /// <summary>
        /// ToString
        /// </summary>
        /// <param name="format">Format string</param>
        /// <param name="provider">Format provider</param>
        /// <returns>string</returns>
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        // Helper to Convert to string.
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            var separator = TokenizerHelper.GetNumericListSeparator(provider);
            // The output lists B, G, R in memory order; A is passed as argument 4 but no
            // placeholder prints it.
            return String.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}", separator, B, G, R, A);
        }
}
