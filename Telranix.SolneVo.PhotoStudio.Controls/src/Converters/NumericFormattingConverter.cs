/*
 * Formats a double with a fixed format string in the current culture and parses text back.
 * ConvertBack first swaps commas for dots and parses invariantly, so "1,5" gives 1.5. Text that
 * still fails to parse yields null.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters;

public class NumericFormattingConverter : IValueConverter
{
    private readonly string _format;

    public NumericFormattingConverter(string format)
    {
        _format = format;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var number = (double)value;
        return number.ToString(_format);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var input = (string)value;
        input = input.Replace(",", ".");
        if (double.TryParse(input, NumberStyles.Any, CultureInfo.InvariantCulture, out double number))
            return number;
        return null;
    }
}
