/*
 * Multiplies a bound int, double or Thickness by a coefficient from the converter parameter, and
 * ConvertBack divides by it again. Both methods read the parameter the same way: a double, or a
 * string parsed with the invariant culture. Any other parameter leaves the coefficient at 1, and
 * then the value is returned untouched.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>
    /// Converter that multiplies double by a parameter (double).
    /// </summary>
    public class DoubleMultiplyConverter : IValueConverter
    {
        /// <summary>
        /// Example: value 10 with parameter "0.5" gives 5.0. An int input comes back as a double
        /// because it is multiplied by a double coefficient.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Extract value
            double coef = 1.0;

            if (parameter is double)
            {
                coef = (double)parameter;
            }
            else if (parameter is double?)
            {
                coef = ((double?)parameter).Value;
            }
            else if (parameter is string)
            {
                // The invariant culture makes "1.5" mean one and a half whatever the UI culture
                // is; a non-numeric string throws here.
                coef = double.Parse((string)parameter, CultureInfo.InvariantCulture);
            }

            // This early return is the only path where an int value stays an int.
            if (coef == 1.0)
            {
                return value;
            }

            // Process
            if (value is int)
            {
                return ((int)value) * coef;
            }
            else if (value is int?)
            {
                return ((int?)value).Value * coef;
            }
            else if (value is double)
            {
                return ((double)value) * coef;
            }
            else if (value is double?)
            {
                return ((double?)value).Value * coef;
            }
            else if (value is Thickness)
            {
                var thickness = (Thickness)value;
                // Each side is scaled on its own, so Thickness(2,4,2,4) with coefficient 2 becomes
                // (4,8,4,8).
                return new Thickness(thickness.Left * coef, thickness.Top * coef, thickness.Right * coef, thickness.Bottom * coef);
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Extract value
            double coef = 1.0;

            if (parameter is double)
            {
                coef = (double)parameter;
            }
            else if (parameter is double?)
            {
                coef = ((double?)parameter).Value;
            }
            else if (parameter is string)
            {
                coef = double.Parse((string)parameter, CultureInfo.InvariantCulture);
            }

            if (coef == 1.0)
            {
                return value;
            }

            // Process
            if (coef == 0)
            {
                // Zero has no reciprocal, so the value goes back unscaled rather than being
                // divided by zero.
                return value;
            }

            // Coefficient 0.5 becomes 2 here, so 5.0 maps back to 10.0.
            coef = 1.0 / coef;

            if (value is double)
            {
                return ((double)value) * coef;
            }
            else if (value is double?)
            {
                return ((double?)value).Value * coef;
            }
            else if (value is Thickness)
            {
                var thickness = (Thickness)value;
                return new Thickness(thickness.Left * coef, thickness.Top * coef, thickness.Right * coef, thickness.Bottom * coef);
            }

            // Values of any other type, including int, pass through unchanged.
            return value;
        }
    }
}
