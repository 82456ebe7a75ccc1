using System;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.Primitives;
/// <summary>
/// Integer BGRA pixel, for example for accumulating sums without float rounding. No range is
/// enforced on any channel.
/// </summary>
public struct PixelBgra128s : IFormattable
{
    /// <summary>
    /// Blue
    /// </summary>
    public int B;

    /// <summary>
    /// Green
    /// </summary>
    public int G;

    /// <summary>
    /// Red
    /// </summary>
    public int R;

    /// <summary>
    /// Alpha
    /// </summary>
    public int A;

    /// <summary>
    /// Create PixelBgra128s
    /// </summary>
    /// <param name="r">red</param>
    /// <param name="g">green</param>
    /// <param name="b">blue</param>
    /// <param name="a">alpha</param>
    public PixelBgra128s(int r, int g, int b, int a)
    {
        // Parameters come in R, G, B, A order while the fields are laid out B, G, R, A.
        this.B = b;
        this.G = g;
        this.R = r;
        this.A = a;
    }



    /// <summary>
    /// Add one pixel to another
    /// </summary>
    /// <param name="point1">PixelScRgb to add to</param>
    /// <param name="point2">PixelScRgb to add. This is the PixelScRgb which is added</param>
    /// <returns>Pixel obtained by adding pixel2 to pixel 1</returns>
    public static PixelBgra128s operator +(PixelBgra128s point1, PixelBgra128s point2)
    {
        // Arithmetic is unchecked by default, so a sum beyond int range wraps instead of throwing.
        return new PixelBgra128s(point1.R + point2.R, point1.G + point2.G, point1.B + point2.B, point1.A + point2.A);
    }

    /// <summary>
    /// Substract one pixel from another
    /// </summary>
    /// <param name="point1">PixelScRgb to substract from</param>
    /// <param name="point2">PixelScRgb to substract. This is the PixelScRgb which is removed</param>
    /// <returns>Pixel obtained by substracting pixel2 from pixel 1</returns>
    public static PixelBgra128s operator -(PixelBgra128s point1, PixelBgra128s point2)
    {
        return new PixelBgra128s(point1.R - point2.R, point1.G - point2.G, point1.B - point2.B, point1.A - point2.A);
    }

    /// <summary>
    /// Multiply 2 pixel together
    /// </summary>
    /// <param name="point1">First pixel to multiply</param>
    /// <param name="point2">Second pixel to multiply</param>
    /// <returns>Multiplication of the pixels</returns>
    public static PixelBgra128s operator *(PixelBgra128s point1, PixelBgra128s point2)
    {
        return new PixelBgra128s(point1.R * point2.R, point1.G * point2.G, point1.B * point2.B, point1.A * point2.A);
    }

    /// <summary>
    /// Divide 2 pixel together (numerator then denominator)
    /// </summary>
    /// <param name="point1">First pixel to divide</param>
    /// <param name="point2">Second pixel to divide</param>
    /// <returns>Division of the pixels (pixel1 / pixel2)</returns>
    public static PixelBgra128s operator /(PixelBgra128s point1, PixelBgra128s point2)
    {
        // Integer division truncates toward zero, for example 7 / 2 = 3. A zero channel in the
        // divisor throws DivideByZeroException.
        return new PixelBgra128s(point1.R / point2.R, point1.G / point2.G, point1.B / point2.B, point1.A / point2.A);
    }

    /// <summary>
    /// Compare 2 pixels
    /// </summary>
    /// <param name="point1">First pixel to compare</param>
    /// <param name="point2">Second pixel to compare</param>
    /// <returns>True if the 2 pixels are exactly the same</returns>
    public static bool operator ==(PixelBgra128s point1, PixelBgra128s point2)
    {
        // Unlike the float RGB pixel, equality here includes alpha.
        return point1.R == point2.R && point1.G == point2.G && point1.B == point2.B &&
               point1.A == point2.A;
    }

    /// <summary>
    /// Compare 2 pixels
    /// </summary>
    /// <param name="point1">First pixel to compare</param>
    /// <param name="point2">Second pixel to compare</param>
    /// <returns>True if the 2 pixels are different</returns>
    public static bool operator !=(PixelBgra128s point1, PixelBgra128s point2)
    {
        return !(point1 == point2);
    }



    /// <summary>
    /// Compare 2 pixels (equivalent to ==)
    /// </summary>
    /// <param name="point1">First pixel to compare</param>
    /// <param name="point2">Second pixel to compare</param>
    /// <returns>True if the 2 pixels are exactly the same</returns>
    public static bool Equals(PixelBgra128s point1, PixelBgra128s point2)
    {

        return point1.R.Equals(point2.R) && point1.G.Equals(point2.G) && point1.B.Equals(point2.B) &&
               point1.A.Equals(point2.A);
    }

    /// <summary>
    /// Compare two pixels
    /// </summary>
    /// <param name="o">Object that must be Pixel</param>
    /// <returns>True if the 2 pixels are the same</returns>
    public override bool Equals(object o)
    {
        if ((null == o) || !(o is PixelBgra128s))
        {
            return false;
        }
        return Equals(this, (PixelBgra128s)o);
    }

    /// <summary>
    /// Compare two pixels
    /// </summary>
    /// <param name="value">Pixel to compare to this</param>
    /// <returns>True if the 2 pixels are the same</returns>
    public bool Equals(PixelBgra128s value)
    {
        return Equals(this, value);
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
        // Only B, G and R are written, in that order, separated by the culture's list separator; A
        // is passed but has no placeholder.
        return String.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}", separator, B, G, R, A);
    }
}
