/*
 * Turns a view rectangle and a content size into a margin that centers the content on the
 * rectangle's center; conversion is one-way.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters
{
    public class CenterToViewportConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // It returns null unless there are exactly three values of types Rect, double and
            // double.
            if (values.Length != 3)
            {
                return null;
            }

            if ((values[0] is Rect) && (values[1] is double) && (values[2] is double))
            {
                //values will be a Rectangle, an ActualWidth and an ActualHeight
                var viewrect = (Rect)values[0];
                var contentwidth = (double)values[1];
                var contentheight = (double)values[2];

                var centerx = viewrect.X + viewrect.Width / 2;
                var centery = viewrect.Y + viewrect.Height / 2;

                // For a rectangle at (100,50) sized 200x100, the center is (200,100); with 80x40
                // content, the result is Thickness(160,80,0,0).
                var thicknessleft = centerx - contentwidth / 2;
                var thicknesstop = centery - contentheight / 2;

                return new Thickness(thicknessleft, thicknesstop, 0, 0);
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // It is one-way only; any write-back through the binding throws.
            throw new NotSupportedException();
        }
    }

}
