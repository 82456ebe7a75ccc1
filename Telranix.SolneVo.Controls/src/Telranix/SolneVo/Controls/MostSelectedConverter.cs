/*
 * Turns a value into true when it equals the converter parameter. In reverse, it writes the
 * parameter back only when given true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls
{
    public class MostSelectedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // object.Equals treats two nulls as equal, so a null value with a null parameter gives
            // true.
            return (object.Equals(value, parameter));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if value is null or not a bool.
            if ((bool)value)
            {
                return parameter;
            }
            else
            {
                // Binding.DoNothing leaves the source as it was, so false never clears the bound
                // value.
                return Binding.DoNothing;
            }
        }
    };
}
