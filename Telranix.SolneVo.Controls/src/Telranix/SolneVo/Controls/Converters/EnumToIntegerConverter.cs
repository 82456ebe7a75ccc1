/*
 * Converts an enum to its integer value and back again, for example to bind an enum to a numeric
 * editor.
 */
using System;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    public class EnumToIntegerConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast needs an enum whose underlying type is int.
            return (int) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An integer that matches no member of targetType gives null instead of an enum value.
            var name = Enum.GetName(targetType, value);
            if (!string.IsNullOrEmpty(name))
            {
                return Enum.Parse(targetType, name);
            }
            return null;
        }

        #endregion
    }
}
