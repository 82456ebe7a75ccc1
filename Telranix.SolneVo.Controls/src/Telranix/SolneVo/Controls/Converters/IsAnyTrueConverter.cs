/*
 * ORs several bound values into one bool, optionally inverted by the parameter through
 * ConverterHelper.GetInvert.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls.Converters
{
    [ValueConversion(typeof(bool[]), typeof(bool))]
    public class IsAnyTrueConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool or = false;

            var items = values;
            if (items != null &&
                items.Length > 0)
            {
                for (int index = 0; (index < items.Length); index++)
                {
                    object value = items[index];
                    // Only a boxed true counts. Other types and false are skipped, and null or
                    // empty values leave the result false, so [null, "True"] gives false while
                    // [false, true] gives true.
                    if (value is bool && (bool)value)
                    {
                        or = true;
                        break;
                    }
                }
            }

            return ConverterHelper.GetInvert(parameter) ? !or : or;
        }

        public virtual object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            var input = (bool)value;
            input = ConverterHelper.GetInvert(parameter) ? !input : input;

            // An empty array is returned, so no source receives a value back.
            return new object[0];
        }

        #endregion
    }
}
