/*
 * Turns a number into a uniform Thickness, multiplied by Scale, for use in a one-way binding.
 */
using System;
using System.Windows.Data;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    public class DoubleToThicknessConverter : IValueConverter
    {
        public DoubleToThicknessConverter()
        {
            // A Scale of 1.0 passes the bound number through unchanged.
            Scale = 1.0;
        }

        private double _scale;

        public double Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Example: value 4 with Scale 0.5 gives Thickness(2, 2, 2, 2). A null value converts
            // to 0, so it gives a zero Thickness.
            var uniformLength = System.Convert.ToDouble(value) * Scale;
            return new Thickness(uniformLength, uniformLength, uniformLength, uniformLength);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must be one-way, because a thickness is never turned back into a number.
            throw new NotSupportedException();
        }

        #endregion
    }
}
