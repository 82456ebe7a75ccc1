/*
 * Scales or unscales WPF points, rects, sizes and thicknesses by separate X and Y factors, with
 * every shape routed through ScalePoint or UnscalePoint. Those two reset a thread-static matrix to
 * identity before applying Scale, so no call depends on an earlier one and threads never share a
 * matrix. A rect is rebuilt from its two transformed corners, while a size or a thickness is
 * treated as one or two points.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GeometryHelpers
{
    internal static class ScaleTransforms
    {
        /// <summary>
        /// Scratch matrix for ScalePoint, one per thread because of ThreadStatic; it is overwritten
        /// on each call.
        /// </summary>
        [ThreadStatic]
        private static System.Windows.Media.Matrix scaleMatrix;

        /// <summary>
        /// Scratch matrix for UnscalePoint, kept per thread in the same way.
        /// </summary>
        [ThreadStatic]
        private static System.Windows.Media.Matrix unscaleMatrix;

        /// <summary>
        /// Multiplies X by scaleX and Y by scaleY, so (10, 4) with factors 2 and 0.5 gives (20, 4 ×
        /// 0.5 = 2).
        /// </summary>
        public static Point ScalePoint(Point point, double scaleX, double scaleY)
        {
            scaleMatrix = System.Windows.Media.Matrix.Identity;
            scaleMatrix.Scale(scaleX, scaleY);
            return scaleMatrix.Transform(point);
        }

        /// <summary>
        /// Applies the reciprocals, so (20, 2) with factors 2 and 0.5 returns to (10, 4); a zero
        /// factor gives an infinite reciprocal.
        /// </summary>
        public static Point UnscalePoint(Point point, double scaleX, double scaleY)
        {
            unscaleMatrix = System.Windows.Media.Matrix.Identity;
            unscaleMatrix.Scale(1 / scaleX, 1 / scaleY);
            return unscaleMatrix.Transform(point);
        }

        /// <summary>
        /// Rect(Point, Point) takes the minimum and maximum of the two corners, so a negative
        /// factor that swaps the corners still yields a valid rect.
        /// </summary>
        public static Rect ScaleRect(Rect rect, double scaleX, double scaleY)
        {
            Point left = ScalePoint(new Point(rect.Left, rect.Top), scaleX, scaleY);
            Point right = ScalePoint(new Point(rect.Right, rect.Bottom), scaleX, scaleY);
            return new Rect(left, right);
        }

        public static Rect UnscaleRect(Rect rect, double scaleX, double scaleY)
        {
            Point left = UnscalePoint(new Point(rect.Left, rect.Top), scaleX, scaleY);
            Point right = UnscalePoint(new Point(rect.Right, rect.Bottom), scaleX, scaleY);
            return new Rect(left, right);
        }

        /// <summary>
        /// Width and height are scaled like X and Y, and the factors must not be negative here
        /// because Size rejects negative dimensions.
        /// </summary>
        public static Size ScaleSize(Size size, double scaleX, double scaleY)
        {
            Point bottomRight = ScalePoint(new Point(size.Width, size.Height), scaleX, scaleY);
            return new Size
            {
                Width = bottomRight.X,
                Height = bottomRight.Y
            };
        }

        public static Size UnscaleSize(Size size, double scaleX, double scaleY)
        {
            Point bottomRight = UnscalePoint(new Point(size.Width, size.Height), scaleX, scaleY);
            return new Size(bottomRight.X, bottomRight.Y);
        }

        /// <summary>
        /// Left and Top are scaled as one point and Right and Bottom as another, so horizontal
        /// edges take scaleX and vertical edges take scaleY.
        /// </summary>
        public static Thickness ScaleThickness(Thickness thickness, double scaleX, double scaleY)
        {
            Point topLeft = ScalePoint(new Point(thickness.Left, thickness.Top), scaleX, scaleY);
            Point bottomRight = ScalePoint(new Point(thickness.Right, thickness.Bottom), scaleX, scaleY);
            return new Thickness(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
        }
    }
}
