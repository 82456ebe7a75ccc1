/*
 * Builds a Rect from a bound width and height and places it at the origin. Given a container size
 * and a non-default alignment, it instead positions or stretches the rect inside that container,
 * the way an element's alignment would. ConvertBack returns only the width and height, dropping
 * any offset.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    public class WidthAndHeightToRectConverter : IMultiValueConverter
    {
        #region public HorizontalAlignment HorizontalAlignment
        /// <summary>
        /// Gets/sets the horizontal alignment
        /// </summary>
        public HorizontalAlignment HorizontalAlignment
        {
            get => _HorizontalAlignment;

            set => _HorizontalAlignment = value;
        }

        /// <summary>
        /// Defaults to Left, the enum's zero value, so with default settings the rect stays at X 0.
        /// </summary>
        HorizontalAlignment _HorizontalAlignment;
        #endregion

        #region public VerticalAlignment VerticalAlignment
        /// <summary>
        /// Gets/sets the vertical alignment
        /// </summary>
        public VerticalAlignment VerticalAlignment
        {
            get => _VerticalAlignment;

            set => _VerticalAlignment = value;
        }
        /// <summary>
        /// Defaults to Top, the enum's zero value, so with default settings the rect stays at Y 0.
        /// </summary>
        VerticalAlignment _VerticalAlignment;
        #endregion

        #region IMultiValueConverter Members
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var r = new Rect(0, 0, (double)values[0], (double)values[1]);

            // The container size is read only when exactly four values arrive. With two values, or
            // with alignment left at Left and Top, the rect keeps its origin at 0,0.
            if (values.Length == 4)
            {
                if (HorizontalAlignment != HorizontalAlignment.Left ||
                    VerticalAlignment != VerticalAlignment.Top)
                {
                    double containerWidth = (double)values[2];
                    double containerHeight = (double)values[3];

                    switch (HorizontalAlignment)
                    {
                        case HorizontalAlignment.Center:
                            // Width 40 in a 100-wide container gives X 30. A child wider than the
                            // container gets a negative offset, e.g. width 120 gives X -10.
                            r.X = (containerWidth - r.Width) * 0.5;
                            break;

                        case HorizontalAlignment.Right:
                            r.X = containerWidth - r.Width;
                            break;

                        case HorizontalAlignment.Stretch:
                            // Stretch replaces the width with the container's and leaves X at 0.
                            // Left matches no case and also keeps X at 0.
                            r.Width = containerWidth;
                            break;
                    }

                    switch (VerticalAlignment)
                    {
                        case VerticalAlignment.Bottom:
                            // Height 20 in a 50-high container gives Y 30 here, and 15 for Center.
                            r.Y = containerHeight - r.Height;
                            break;

                        case VerticalAlignment.Center:
                            r.Y = (containerHeight - r.Height) * 0.5;
                            break;

                        case VerticalAlignment.Stretch:
                            r.Height = containerHeight;
                            break;
                    }
                }
            }

            return r;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var r = (Rect)value;
            return new object[] { r.Width, r.Height };
        }
        #endregion
    }
}
