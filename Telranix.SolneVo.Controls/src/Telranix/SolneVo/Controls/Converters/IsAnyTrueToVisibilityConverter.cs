/*
 * ORs the bound values like IsAnyTrueConverter and applies the parameter's inversion. It then maps
 * true to Visible and false to Collapsed. ConvertBack returns an empty array.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace Telranix.SolneVo.Controls.Converters
{
    [ValueConversion(typeof(bool[]), typeof(Visibility))]
    public class IsAnyTrueToVisibilityConverter : IMultiValueConverter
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
                    if (value is bool && (bool)value)
                    {
                        or = true;
                        break;
                    }
                }
            }

            // Inversion is applied before mapping, so an empty or all-false list with "Not" shows
            // the element, and any true item with "Not" collapses it.
            if (ConverterHelper.GetInvert(parameter))
            {
                or = !or;
            }

            return or ? Visibility.Visible : Visibility.Collapsed;
        }

        public virtual object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return new object[0];
        }

        #endregion
    }
}
