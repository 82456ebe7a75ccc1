/*
 * Provides WPF Border-style layout rounding and rounded-border outlines for elements that draw
 * their own border. InnerCornerRadius turns a CornerRadius and a border Thickness into eight radii
 * for the inner or outer edge of the band. GenerateGeometry writes those radii as one closed
 * figure of lines and elliptical arcs, and CreateGeometry wraps that figure in a frozen
 * StreamGeometry. ApplyClip chooses the rectangle and radii for a ClipMode and assigns the result
 * as the element's Clip.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Border layout and geometry helpers shared by the panels and presenters that draw their own
    /// border (the same rules as WPF's Border).
    /// </summary>
    internal static class Border
    {
        /// <summary>
        /// Mirrors WPF's compatibility switch of the same name; layout rounding of margins and
        /// border thickness is on.
        /// </summary>
        internal static bool DoNotApplyLayoutRoundingToMarginsAndBorderThickness = false;

        /// <summary>
        /// At a DPI scale other than 1, the value snaps to the nearest device pixel and is
        /// converted back: 10.3 at scale 1.5 gives Math.Round(15.45) = 15, and 15 / 1.5 = 10. A
        /// NaN, infinite or near-MaxValue result, such as a scale of 0 gives, falls back to the
        /// unrounded value. At scale 1, Math.Round rounds ties to even, so 2.5 becomes 2.
        /// </summary>
        internal static double RoundLayoutValue(double value, double dpiScale)
        {
            double newValue;
            if (!DoubleUtil.AreClose(dpiScale, 1.0))
            {
                newValue = Math.Round(value * dpiScale) / dpiScale;
                if (double.IsNaN(newValue) || double.IsInfinity(newValue) || DoubleUtil.AreClose(newValue, double.MaxValue))
                {
                    newValue = value;
                }
            }
            else
            {
                newValue = Math.Round(value);
            }
            return newValue;
        }

        /// <summary>
        /// Forwards unchanged, so it gives the same result as RoundLayoutValue.
        /// </summary>
        internal static double RoundBorderLayout(double value, double dpiScale)
        {
            return RoundLayoutValue(value, dpiScale);
        }

        /// <summary>
        /// Corner radii along each edge, for the inner (outer == false) or outer edge of a border band.
        /// </summary>
        internal struct InnerCornerRadius
        {
            /// <summary>
            /// Each name gives the side whose half thickness adjusts the radius, then the corner.
            /// LeftTop and RightTop are horizontal radii along the top edge, and TopLeft and
            /// TopRight are vertical radii down the sides; the bottom fields follow the same
            /// pattern, so a corner turns elliptical when its two borders differ.
            /// </summary>
            internal double LeftTop;
            internal double TopLeft;
            internal double TopRight;
            internal double RightTop;
            internal double RightBottom;
            internal double BottomRight;
            internal double BottomLeft;
            internal double LeftBottom;

            /// <summary>
            /// The radius sits at the middle of the band, so the outer edge adds half the thickness
            /// and the inner edge subtracts it: radius 10 with a left border of 4 and a top border
            /// of 2 gives outer LeftTop 12 and TopLeft 11, and inner LeftTop 8 and TopLeft 9.
            /// </summary>
            internal InnerCornerRadius(CornerRadius radii, Thickness borders, bool outer)
            {
                double left = 0.5 * borders.Left;
                double top = 0.5 * borders.Top;
                double right = 0.5 * borders.Right;
                double bottom = 0.5 * borders.Bottom;
                if (outer)
                {
                    // A zero corner stays 0 on the outer edge, so the thickness does not round a
                    // square corner.
                    if (DoubleUtil.IsZero(radii.TopLeft)) { LeftTop = TopLeft = 0.0; }
                    else { LeftTop = radii.TopLeft + left; TopLeft = radii.TopLeft + top; }
                    if (DoubleUtil.IsZero(radii.TopRight)) { TopRight = RightTop = 0.0; }
                    else { TopRight = radii.TopRight + top; RightTop = radii.TopRight + right; }
                    if (DoubleUtil.IsZero(radii.BottomRight)) { RightBottom = BottomRight = 0.0; }
                    else { RightBottom = radii.BottomRight + right; BottomRight = radii.BottomRight + bottom; }
                    if (DoubleUtil.IsZero(radii.BottomLeft)) { BottomLeft = LeftBottom = 0.0; }
                    else { BottomLeft = radii.BottomLeft + bottom; LeftBottom = radii.BottomLeft + left; }
                }
                else
                {
                    // The clamp at 0 means a border thicker than twice the radius leaves a square
                    // inner corner: radius 3 with thickness 8 gives 3 - 4, clamped to 0.
                    LeftTop = Math.Max(0.0, radii.TopLeft - left);
                    TopLeft = Math.Max(0.0, radii.TopLeft - top);
                    TopRight = Math.Max(0.0, radii.TopRight - top);
                    RightTop = Math.Max(0.0, radii.TopRight - right);
                    RightBottom = Math.Max(0.0, radii.BottomRight - right);
                    BottomRight = Math.Max(0.0, radii.BottomRight - bottom);
                    BottomLeft = Math.Max(0.0, radii.BottomLeft - bottom);
                    LeftBottom = Math.Max(0.0, radii.BottomLeft - left);
                }
            }
        }

        internal static void GenerateGeometry(StreamGeometryContext ctx, Rect rect, InnerCornerRadius radii)
        {
            // Points are placed relative to (0, 0) at first: each corner gets two tangent points,
            // one on each edge it joins.
            Point topLeft = new Point(radii.LeftTop, 0);
            Point topRight = new Point(rect.Width - radii.RightTop, 0);
            Point rightTop = new Point(rect.Width, radii.TopRight);
            Point rightBottom = new Point(rect.Width, rect.Height - radii.BottomRight);
            Point bottomRight = new Point(rect.Width - radii.RightBottom, rect.Height);
            Point bottomLeft = new Point(radii.LeftBottom, rect.Height);
            Point leftBottom = new Point(0, rect.Height - radii.BottomLeft);
            Point leftTop = new Point(0, radii.TopLeft);

            // Corners whose radii overlap share the edge in proportion to their radii.
            if (topLeft.X > topRight.X)
            {
                // When the top radii together exceed the width, both points move to one shared x,
                // split in proportion: width 10 with LeftTop 8 and RightTop 6 gives 8 / 14 * 10 ≈
                // 5.71.
                double v = radii.LeftTop / (radii.LeftTop + radii.RightTop) * rect.Width;
                topLeft.X = v;
                topRight.X = v;
            }
            if (rightTop.Y > rightBottom.Y)
            {
                // Along the right edge the same split is measured from the top, using the vertical
                // radii.
                double v = radii.TopRight / (radii.TopRight + radii.BottomRight) * rect.Height;
                rightTop.Y = v;
                rightBottom.Y = v;
            }
            if (bottomRight.X < bottomLeft.X)
            {
                // Along the bottom the split is measured from the left, using LeftBottom.
                double v = radii.LeftBottom / (radii.LeftBottom + radii.RightBottom) * rect.Width;
                bottomRight.X = v;
                bottomLeft.X = v;
            }
            if (leftBottom.Y < leftTop.Y)
            {
                // Along the left edge the split is measured from the top, using TopLeft.
                double v = radii.TopLeft / (radii.TopLeft + radii.BottomLeft) * rect.Height;
                leftBottom.Y = v;
                leftTop.Y = v;
            }

            // The points are then shifted to the rectangle's position, since the rectangle need
            // not start at the origin.
            Vector offset = new Vector(rect.TopLeft.X, rect.TopLeft.Y);
            topLeft += offset;
            topRight += offset;
            rightTop += offset;
            rightBottom += offset;
            bottomRight += offset;
            bottomLeft += offset;
            leftBottom += offset;
            leftTop += offset;

            // The figure is filled and closed and runs clockwise from the top edge, so the last
            // arc ends on the start point.
            ctx.BeginFigure(topLeft, true, true);
            ctx.LineTo(topRight, true, false);
            // Arc radii are read back from the adjusted points, so after an overlap split the arcs
            // use the shortened radii.
            double radiusX = rect.TopRight.X - topRight.X;
            double radiusY = rightTop.Y - rect.TopRight.Y;
            // When both radii are zero, the arc is skipped and the edges meet in a sharp corner.
            if (!DoubleUtil.IsZero(radiusX) || !DoubleUtil.IsZero(radiusY))
            {
                ctx.ArcTo(rightTop, new Size(radiusX, radiusY), 0, false, SweepDirection.Clockwise, true, false);
            }
            ctx.LineTo(rightBottom, true, false);
            radiusX = rect.BottomRight.X - bottomRight.X;
            radiusY = rect.BottomRight.Y - rightBottom.Y;
            if (!DoubleUtil.IsZero(radiusX) || !DoubleUtil.IsZero(radiusY))
            {
                ctx.ArcTo(bottomRight, new Size(radiusX, radiusY), 0, false, SweepDirection.Clockwise, true, false);
            }
            ctx.LineTo(bottomLeft, true, false);
            radiusX = bottomLeft.X - rect.BottomLeft.X;
            radiusY = rect.BottomLeft.Y - leftBottom.Y;
            if (!DoubleUtil.IsZero(radiusX) || !DoubleUtil.IsZero(radiusY))
            {
                ctx.ArcTo(leftBottom, new Size(radiusX, radiusY), 0, false, SweepDirection.Clockwise, true, false);
            }
            ctx.LineTo(leftTop, true, false);
            radiusX = topLeft.X - rect.TopLeft.X;
            radiusY = leftTop.Y - rect.TopLeft.Y;
            if (!DoubleUtil.IsZero(radiusX) || !DoubleUtil.IsZero(radiusY))
            {
                ctx.ArcTo(topLeft, new Size(radiusX, radiusY), 0, false, SweepDirection.Clockwise, true, false);
            }
        }

        /// <summary>
        /// Sets the element's clip for the given mode: the inner or outer border outline, the
        /// bounds, none; Default leaves the clip alone.
        /// </summary>
        internal static void ApplyClip(UIElement element, ClipMode clipTo, Thickness borderThickness, Rect outerRect, Rect innerRect, CornerRadius cornerRadius)
        {
            // Any ClipMode value not listed here leaves the existing Clip untouched.
            switch (clipTo)
            {
                case ClipMode.None:
                    element.Clip = null;
                    break;
                case ClipMode.Bounds:
                    element.Clip = new RectangleGeometry(outerRect);
                    break;
                case ClipMode.InnerBorder:
                    // The inner clip pairs innerRect with the inner radii and the outer clip pairs
                    // outerRect with the outer radii, while Bounds ignores the corner radius.
                    element.Clip = CreateGeometry(innerRect, new InnerCornerRadius(cornerRadius, borderThickness, false));
                    break;
                case ClipMode.OuterBorder:
                    element.Clip = CreateGeometry(outerRect, new InnerCornerRadius(cornerRadius, borderThickness, true));
                    break;
            }
        }

        /// <summary>
        /// Forwards unchanged to ApplyClip.
        /// </summary>
        internal static void UpdateClipToBorder(UIElement element, ClipMode clipTo, Thickness borderThickness, Rect outerRect, Rect innerRect, CornerRadius cornerRadius)
        {
            ApplyClip(element, clipTo, borderThickness, outerRect, innerRect, cornerRadius);
        }

        private static Geometry CreateGeometry(Rect rect, InnerCornerRadius radii)
        {
            // A rectangle with zero width or height gives the shared Geometry.Empty instead of a
            // degenerate figure.
            if (DoubleUtil.IsZero(rect.Width) || DoubleUtil.IsZero(rect.Height))
            {
                return Geometry.Empty;
            }
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                GenerateGeometry(context, rect, radii);
            }
            // Freezing makes the geometry immutable, so it can be shared across threads and needs
            // no change tracking.
            geometry.Freeze();
            return geometry;
        }
    }
}
