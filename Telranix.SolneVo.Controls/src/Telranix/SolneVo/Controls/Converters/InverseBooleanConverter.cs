/*
 * Negates in both directions via ConverterHelper.GetBool, so null, non-bool values and strings
 * without a "True" token read as false and become true.
 */
using System;
using System.Globalization;

namespace Telranix.SolneVo.Controls.Converters
{
    public class InverseBooleanConverter : ValueConverterBase
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(ConverterHelper.GetBool(value));
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(ConverterHelper.GetBool(value));
        }
    }
}
