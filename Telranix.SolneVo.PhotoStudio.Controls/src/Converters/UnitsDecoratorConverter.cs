/*
 * Appends a units suffix for display and strips it on the way back. With units "cm", 12 shows as
 * "12 cm", and " 12 cm" is trimmed and loses every "cm", giving "12 ". With null units, Convert
 * passes values through and ConvertBack only trims their text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters;

public class UnitsDecoratorConverter : IValueConverter
{
    private readonly string _units;

    public UnitsDecoratorConverter(string units)
    {
        _units = units;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (_units == null)
            return value;

        return $"{value} {_units}";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string str = value?.ToString()?.Trim();

        if (_units == null)
            return str;

        return str?.Replace(_units, string.Empty);
    }
}
