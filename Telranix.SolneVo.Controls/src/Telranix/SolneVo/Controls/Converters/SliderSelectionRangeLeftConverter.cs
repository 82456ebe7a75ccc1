/*
 * Computes a left offset from four doubles: a position x, a width, a total length and a selection
 * length. x is taken as a fraction of the total minus the width, and that fraction scales the
 * selection length minus the width.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    public class SliderSelectionRangeLeftConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            double x = (double)values[0];
            double width = (double)values[1];
            double rangeLength = (double)values[2] - width;
            double selectionLength = (double)values[3];

            const double rangeX = 0.0;
            // For example, x 50, width 10 and total 110 give rangeLength 100 and relativePosition
            // 0.5. A selection length of 210 then yields (210 − 10) × 0.5 = 100. Only negatives
            // are clamped, so x past the range gives a factor above 1.
            double relativePosition = Math.Max(0.0, (x - rangeX) / rangeLength); // Clamp to avoid negative values.
            return Math.Max(selectionLength - width, 0.0) * relativePosition;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { Binding.DoNothing };
        }
        #endregion
    }
}
