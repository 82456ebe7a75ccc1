using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Floating point comparisons with a relative tolerance, as WPF's internal DoubleUtil does.
    /// </summary>
    internal static class DoubleUtil
    {
        internal const double DBL_EPSILON = 2.2204460492503131e-016;

        public static bool AreClose(double value1, double value2)
        {
            // This shortcut makes equal infinities close, because subtracting them below would
            // give NaN and fail. NaN is never close to anything.
            if (value1 == value2) return true;
            // The tolerance grows with magnitude: about 2.2e-15 near zero, and about 4.4e-10 when
            // both values are near one million.
            double eps = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * DBL_EPSILON;
            double delta = value1 - value2;
            return (-eps < delta) && (eps > delta);
        }

        public static bool LessThan(double value1, double value2)
        {
            return (value1 < value2) && !AreClose(value1, value2);
        }

        public static bool GreaterThan(double value1, double value2)
        {
            return (value1 > value2) && !AreClose(value1, value2);
        }

        public static bool LessThanOrClose(double value1, double value2)
        {
            return (value1 < value2) || AreClose(value1, value2);
        }

        public static bool GreaterThanOrClose(double value1, double value2)
        {
            return (value1 > value2) || AreClose(value1, value2);
        }

        public static bool IsOne(double value)
        {
            // IsOne and IsZero use a fixed tolerance of 10 * DBL_EPSILON, about 2.2e-15, not the
            // relative one above.
            return Math.Abs(value - 1.0) < 10.0 * DBL_EPSILON;
        }

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < 10.0 * DBL_EPSILON;
        }

        public static bool AreClose(Point point1, Point point2)
        {
            return AreClose(point1.X, point2.X) && AreClose(point1.Y, point2.Y);
        }

        public static bool AreClose(Size size1, Size size2)
        {
            return AreClose(size1.Width, size2.Width) && AreClose(size1.Height, size2.Height);
        }

        public static bool AreClose(Vector vector1, Vector vector2)
        {
            return AreClose(vector1.X, vector2.X) && AreClose(vector1.Y, vector2.Y);
        }

        public static bool AreClose(Rect rect1, Rect rect2)
        {
            // Two empty rects count as close; an empty and a non-empty one never do.
            if (rect1.IsEmpty) return rect2.IsEmpty;
            return !rect2.IsEmpty
                && AreClose(rect1.X, rect2.X) && AreClose(rect1.Y, rect2.Y)
                && AreClose(rect1.Height, rect2.Height) && AreClose(rect1.Width, rect2.Width);
        }

        public static bool IsNaN(double value)
        {
            return double.IsNaN(value);
        }
    }
}
