/*
 * Converts an EditState binding value to its number, or, given a numeric converter parameter, to
 * true on a matching state and DependencyProperty.UnsetValue otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using OneFix.Models;
using OneFix.ViewModels;

namespace OneFix.Converters
{
    public class EditStateToIndexConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter == null)
            {
                // Without a parameter, the enum's underlying value becomes a double, such as 2.0
                // for the state numbered 2.
                var state = (EditState)value;
                return (double)state;
            }
            else
            {
                var state = (EditState)double.Parse(parameter.ToString());
                // A null value or a different state yields UnsetValue rather than false.
                return (value == null || (EditState)value != state) ? DependencyProperty.UnsetValue : true;
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion IValueConverter Members
    }
}
