/*
 * Converts between ImageLength values and a compact text form. In that form a number carries a
 * suffix for its kind, such as w, h, s, l, mp or %, or two numbers are joined by & or |, and an
 * optional trailing ! sets the enlarge flag. ConvertFrom sends strings to ParseImageLength and
 * plain numbers straight to a long-edge length, while ConvertTo produces only strings, through
 * ToString. Numbers are read and written with the given culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Telranix.SolneVo.Controls
{
    public class ImageLengthConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext typeDescriptorContext, Type sourceType)
        {
            TypeCode typeCode = Type.GetTypeCode(sourceType);
            // TypeCode runs from Int16 through Decimal in order, so this accepts every integer and
            // floating type from Int16 up, plus String, but not Byte, SByte, Char or Boolean.
            if ((typeCode >= TypeCode.Int16 && typeCode <= TypeCode.Decimal) || typeCode == TypeCode.String)
            {
                return true;
            }
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext typeDescriptorContext, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        public override object ConvertFrom(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object source)
        {
            if (source == null)
            {
                // Null cannot be converted and raises the standard conversion exception.
                throw GetConvertFromException(source);
            }
            if (source is string strValue)
            {
                return ParseImageLength(strValue, cultureInfo);
            }
            // A bare number becomes a long-edge length with the flag set to true, so 1024 gives
            // the same result as parsing "1024".
            var value = Convert.ToDouble(source, cultureInfo);
            return new ImageLength(ImageLengthType.LongEdge, value, true);
        }

        public override object ConvertTo(ITypeDescriptorContext typeDescriptorContext, CultureInfo cultureInfo, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException(nameof(destinationType));
            }
            if (value != null && value is ImageLength gl)
            {
                if (destinationType == typeof(string))
                {
                    return ToString(gl, cultureInfo);
                }
            }
            // Reached for a value that is not an ImageLength or for any destination other than
            // string.
            throw GetConvertToException(value, destinationType);
        }

        internal static string ToString(ImageLength gl, CultureInfo cultureInfo)
        {
            // The ! suffix is written when DontEnlarge is false and left out when it is true.
            var notEnlarge = gl.DontEnlarge ? "" : "!";
            // Scale is stored as a fraction and written as a percentage, so 0.5 becomes "50%".
            // None writes "None", which the parser accepts after lower-casing.
            return gl.LengthType switch
            {
                ImageLengthType.None => "None",
                ImageLengthType.WidthAndHeight => Convert.ToString(gl.Value1, cultureInfo) + "&" + Convert.ToString(gl.Value2, cultureInfo) + notEnlarge,
                ImageLengthType.Dimensions => Convert.ToString(gl.Value1, cultureInfo) + "|" + Convert.ToString(gl.Value2, cultureInfo) + notEnlarge,
                ImageLengthType.Width => Convert.ToString(gl.Value1, cultureInfo) + "w" + notEnlarge,
                ImageLengthType.Height => Convert.ToString(gl.Value1, cultureInfo) + "h" + notEnlarge,
                ImageLengthType.ShortEdge => Convert.ToString(gl.Value1, cultureInfo) + "s" + notEnlarge,
                ImageLengthType.Megapixels => Convert.ToString(gl.Value1, cultureInfo) + "mp" + notEnlarge,
                ImageLengthType.Scale => Convert.ToString(gl.Value1 * 100, cultureInfo) + "%" + notEnlarge,
                ImageLengthType.LongEdge => Convert.ToString(gl.Value1, cultureInfo) + "l" + notEnlarge,
                _ => Convert.ToString(gl.Value1, cultureInfo) + notEnlarge
            };
        }

        internal static ImageLength ParseImageLength(string lengthString, CultureInfo cultureInfo)
        {
            // Lower-casing lets "None", "W" or "MP" match the checks below.
            var str = lengthString.Trim().ToLowerInvariant();
            var enlarge = true;
            if (str.EndsWith("!"))
            {
                enlarge = false;
                str = str.Substring(0, str.Length - 1);
            }
            if (str == "none")
            {
                return ImageLength.Original;
            }
            // Suffixes are tested in a fixed order: mp, w and h by ending, then s, l and % by
            // containment, and each drops trailing characters before parsing. For example, "800w!"
            // gives Width 800 with enlarge false.
            if (str.EndsWith("mp"))
            {
                str = str.Substring(0, str.Length - 2);
                var value = Convert.ToDouble(str, cultureInfo);
                return new ImageLength(ImageLengthType.Megapixels, value, enlarge);
            }
            if (str.EndsWith("w"))
            {
                str = str.Substring(0, str.Length - 1);
                var value = Convert.ToDouble(str, cultureInfo);
                return new ImageLength(ImageLengthType.Width, value, enlarge);
            }
            if (str.EndsWith("h"))
            {
                str = str.Substring(0, str.Length - 1);
                var value = Convert.ToDouble(str, cultureInfo);
                return new ImageLength(ImageLengthType.Height, value, enlarge);
            }
            if (str.Contains("s"))
            {
                str = str.Substring(0, str.Length - 1);
                var value = Convert.ToDouble(str, cultureInfo);
                return new ImageLength(ImageLengthType.ShortEdge, value, enlarge);
            }
            if (str.Contains("l"))
            {
                str = str.Substring(0, str.Length - 1);
                var value = Convert.ToDouble(str, cultureInfo);
                return new ImageLength(ImageLengthType.LongEdge, value, enlarge);
            }
            if (str.Contains("%"))
            {
                str = str.Substring(0, str.Length - 1);
                var value = Convert.ToDouble(str, cultureInfo);
                // Percent is stored as a fraction, so "50%" gives 0.5.
                return new ImageLength(ImageLengthType.Scale, value / 100, enlarge);
            }
            if (str.Contains("&"))
            {
                // Only the first two parts are read, so "1920&1080" gives width 1920 and height
                // 1080.
                var values = str.Split('&');
                var width = Convert.ToDouble(values[0], cultureInfo);
                var height = Convert.ToDouble(values[1], cultureInfo);
                return new ImageLength(ImageLengthType.WidthAndHeight, width, height, enlarge);
            }
            if (str.Contains("|"))
            {
                var values = str.Split('|');
                var width = Convert.ToDouble(values[0], cultureInfo);
                var height = Convert.ToDouble(values[1], cultureInfo);
                return new ImageLength(ImageLengthType.Dimensions, width, height, enlarge);
            }
            // No marker at all means a long-edge length, as with "1024".
            var longEdge = Convert.ToDouble(str, cultureInfo);
            return new ImageLength(ImageLengthType.LongEdge, longEdge, enlarge);
        }

    }
}
