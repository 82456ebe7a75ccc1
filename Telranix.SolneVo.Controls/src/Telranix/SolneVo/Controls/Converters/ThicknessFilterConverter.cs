/*
 * Scales a Thickness by Scale and then zeroes every side whose flag is missing from Filter, so one
 * margin can be reused with only some of its sides. ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    public class ThicknessFilterConverter : IValueConverter
    {
        private ThicknessFilterKind _Filter = ThicknessFilterKind.All;
        /// <summary>
        /// Multiplier applied to all four sides. A NaN value turns scaling off, and the thickness
        /// keeps its original sizes.
        /// </summary>
        private double              _Scale = 1.0;

        #region public ThicknessFilterKind Filter
        /// <summary>
        /// Gets/sets the thickness filter used when converting
        /// </summary>
        public ThicknessFilterKind Filter
        {
            get => _Filter;

            set => _Filter = value;
        }
        #endregion

        #region public double Scale
        /// <summary>
        /// Gets/sets the scale multiplier when converting
        /// As example, a Scale of 0.5 will half the final thickness
        /// </summary>
        public double Scale
        {
            get => _Scale;

            set => _Scale = value;
        }
        #endregion

        #region IValueConverter Members
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Thickness is a struct, so the edits below change a local copy and the bound source
            // value stays as it was.
            var t = (Thickness)value;
            var d = Scale;

            if (!double.IsNaN(d))
            {
                t.Left      *= d;
                t.Top       *= d;
                t.Right     *= d;
                t.Bottom    *= d;
            }

            var filter = Filter;
            // Each side is tested separately after scaling. For example, Thickness(4,8,4,8) with
            // Scale 0.5 and a Filter holding only Top becomes (0,4,0,0).
            if (!filter.HasFlag(ThicknessFilterKind.Left))
                t.Left = 0.0;

            if (!filter.HasFlag(ThicknessFilterKind.Top))
                t.Top = 0.0;

            if (!filter.HasFlag(ThicknessFilterKind.Right))
                t.Right = 0.0;

            if (!filter.HasFlag(ThicknessFilterKind.Bottom))
                t.Bottom = 0.0;

            return t;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
