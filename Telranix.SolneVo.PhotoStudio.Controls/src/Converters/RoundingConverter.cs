using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters;

public class RoundingConverter : IValueConverter
{
    private readonly int _digits;

    public RoundingConverter(int digits)
    {
        _digits = digits;
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // The value must be a boxed double. For example, 12.345 with 1 digit gives 12.3.
        return Math.Round((double)value, _digits);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Rounding cannot be undone, so the value passes back unchanged.
        return value;
    }
}
