/*
 * ANDs the bound values like IsAllTrueConverter and applies the parameter's inversion. It then
 * maps true to Visible and false to Collapsed. ConvertBack returns an empty array.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    [ValueConversion(typeof(bool[]), typeof(Visibility))]
    public class IsAllTrueToVisibilityConverter : IMultiValueConverter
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
                    if (!(value is bool) ||
                        !((bool)value))
                    {
                        and = false;
                        break;
                    }
                }
            }

            // Inversion comes before the Visibility mapping, so [true, false] with "Not" gives
            // false, flips to true and shows the element. An empty list with "Not" collapses it.
            if (ConverterHelper.GetInvert(parameter))
            {
                and = !and;
            }

            return and ? Visibility.Visible : Visibility.Collapsed;
        }

        public virtual object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return new object[0];
        }

        #endregion
    }
}
