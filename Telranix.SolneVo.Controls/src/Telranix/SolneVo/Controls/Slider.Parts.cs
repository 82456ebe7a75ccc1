/*
 * Adds three drag delegate types to Slider, matching the Thumb drag-started, drag-completed and
 * drag-delta events. It also adds two one-way multi-value converters that reduce their bound
 * values to the smallest and the largest. A binding over two endpoints therefore yields a start
 * and an end in order, whichever endpoint is greater.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls
{
    public partial class Slider
    {
        public delegate void ThumbDragStartedHandler(object sender, DragStartedEventArgs e);

        public delegate void ThumbDragCompletedHandler(object sender, DragCompletedEventArgs e);

        public delegate void ThumbDragDeltaHandler(object sender, DragDeltaEventArgs e);

        /// <summary>
        /// The smallest of the bound doubles (the start of the selection range).
        /// </summary>
        private sealed class MinConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Values that aren't doubles, such as DependencyProperty.UnsetValue, are skipped,
                // and if none are left the result is 0.0. Example: {7.0, 3.0} gives 3.0; a NaN
                // among them makes Min return NaN.
                return values.OfType<double>().DefaultIfEmpty(0.0).Min();
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                // The converter works one way only: a TwoWay binding that reaches ConvertBack
                // throws.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The largest of the bound doubles (the end of the selection range).
        /// </summary>
        private sealed class MaxConverter : IMultiValueConverter
        {
            public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            {
                // Uses the same filtering and 0.0 fallback as MinConverter; {7.0, 3.0} gives 7.0.
                return values.OfType<double>().DefaultIfEmpty(0.0).Max();
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            {
                throw new NotSupportedException();
            }
        }
    }
}
