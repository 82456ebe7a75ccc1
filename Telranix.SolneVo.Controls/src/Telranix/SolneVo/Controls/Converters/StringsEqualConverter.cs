/*
 * Reports whether every value in a multi-binding is the same string by comparing each one with the
 * first using string equality. Each value is cast to string, so nulls count as equal to each
 * other, while a non-string value makes the cast throw.
 */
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
    /// Tests whether all bound strings are equal
    /// </summary>
    public class StringsEqualConverter : IMultiValueConverter 
    {
        /// <summary>
        /// A single value returns true, and an empty array throws at values[0].
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string initial = (string)values[0];

            for (int i = 1; i < values.Length; i++)
            {
                if (initial != (string)values[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns one DoNothing entry whatever the number of target types.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
    }
}
