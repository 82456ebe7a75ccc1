using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters;

public class DimensionAdapter : IValueConverter
{
    // Used to convert units into cm if need
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Any English culture ("en", "en-US", ...) passes values through unchanged. Every other
        // language is treated as centimetres, so 2 becomes 5.08.
        if (culture.TwoLetterISOLanguageName != "en")
        {
            if (value is string val)
            {
                // The string is parsed with the current thread culture, and the result comes back
                // as a double, not a string.
                var dim = double.Parse(val);
                dim *= 2.54;
                return dim;
            }
            else 
            {
                // A value that is not a string must be a boxed double, or this cast throws.
                var dim = (double)value;
                return dim * 2.54;
            }
        }
        else
        {
            return value;
        }
    }
    // Convert cm into inches if need
    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (culture.TwoLetterISOLanguageName != "en")
        {
            if (value is string val)
            {
                var dim = double.Parse(val);
                dim /= 2.54;
                return dim;
            }
            else
            {
                var dim = (double)value;
                return dim / 2.54;
            }
        }
        else
        {
            return value;
        }
    }
}
