/*
 * Combines several bound values with a logical AND, optionally inverted by the parameter through
 * ConverterHelper.GetInvert. ConvertBack returns an empty array.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls.Converters
{
    [ValueConversion(typeof(bool[]), typeof(bool))]
    public class IsAllTrueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var and = true;

            var items = values;
            if (items != null &&
                items.Length > 0)
            {
                for (int index = 0; (index < items.Length); index++)
                {
                    object value = items[index];
                    // Any item that is not a boxed bool counts as false and ends the scan. Null or
                    // empty values leave the result true, so [true, "yes"] gives false while no
                    // values give true.
                    if (!(value is bool) ||
                        !((bool)value))
                    {
                        and = false;
                        break;
                    }
                }
            }

            return ConverterHelper.GetInvert(parameter) ? !and : and;
        }

        public virtual object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return new object[0];
        }

        #endregion
    }
}
