using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using Telranix.SolneVo.Controls.Helpers;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>
    /// Tests whether the bound string equals the parameter
    /// </summary>
    public class StringEqualConverter : IValueConverter
    {
        // value = comparison item
        // parameter = first item
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-string values become null, so a non-string value and a non-string parameter
            // compare equal.
            return value as string == parameter as string;
        }

        // return param if true.
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws if the value is not a bool. True writes the parameter back, which is how a
            // radio-style toggle selects its value; false leaves the source unchanged.
            return ((bool)value) ? (string)parameter : Binding.DoNothing;
        }
    }
}
