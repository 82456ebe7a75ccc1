/*
 * Converts a string or NumberFormatterEnum value, such as one written in XAML, into a
 * NumberFormatter whose unit tables come from the matching enum constructor; anything else yields
 * a plain formatter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls;

public sealed class INumberFormatterConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        // Only these two source types are claimed; any other type is left to the base converter.
        if (sourceType == typeof(NumberFormatterEnum) || sourceType == typeof(string))
        {
            return true;
        }

        return base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        return base.CanConvertTo(context, destinationType);
    }

    public override object ConvertFrom(
        ITypeDescriptorContext context, CultureInfo culture, object value)
    {
        if (value == null)
        {
            throw GetConvertFromException(value);
        }

        if (value is string format)
        {
            // Enum.TryParse here is case-sensitive, so a misspelled or differently cased name
            // drops through to the fallback below.
            if (Enum.TryParse(format, out NumberFormatterEnum e))
            {
                return new NumberFormatter(e);
            }
        }
        else if (value is NumberFormatterEnum)
        {
            NumberFormatterEnum enumFormat = (NumberFormatterEnum)value;
            return new NumberFormatter(enumFormat);
        }

        // Fallback for unparsable strings and for any other non-null input: a formatter with two
        // fraction digits and no units.
        return new NumberFormatter();
    }

    public override object ConvertTo(
        ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
