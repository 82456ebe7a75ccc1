/*
 * Extension methods on WPF Rect: conversion to Int32Rect under several rounding rules, points at
 * edges and at fractions of the rect, inflating, aspect constraint, quarter-turn rotation within a
 * canvas, and Stretch fitting. Every Int32Rect conversion returns Int32Rect.Empty for an empty
 * input. The three Stretch methods call GetScatchVariables, which turns a target size and a
 * content rect into horizontal and vertical scale factors, an offset moving the content's top-left
 * to the origin, and the scaled size. GetStretchedRect and GetStretchedRectAndMatrix treat the
 * instance as the content; GetStretchedBounds treats it as the target and centers the scaled
 * bounds in it.
 */
#pragma warning disable 1591
using System;
using System.Windows.Media;


namespace System.Windows
{
    public static class RectExtensions
    {
        public static bool IsClose(this Rect size1, Rect size2) =>
            size1.X.IsClose(size2.X)
            && size1.Y.IsClose(size2.Y)
            && size1.Width.IsClose(size2.Width)
            && size1.Height.IsClose(size2.Height);

        /// <summary>
        /// Rounds outward: the top-left is floored and the bottom-right ceiled, giving the smallest
        /// integer rect that covers the input. Example: (1.2, 0.5, 3.1, 2) has corners (1.2,0.5)
        /// and (4.3,2.5), so the result is (1, 0, 4, 3).
        /// </summary>
        public static Int32Rect AsInt32Rect(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;
            Int32Point int32PointTruncate = rect.TopLeft.AsInt32PointTruncate();
            Int32Point int32PointCeiling = rect.BottomRight.AsInt32PointCeiling();
            return new Int32Rect(int32PointTruncate.X, int32PointTruncate.Y, int32PointCeiling.X - int32PointTruncate.X, int32PointCeiling.Y - int32PointTruncate.Y);
        }

        public static Int32Rect AsInt32RectTruncate(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;
            // Each of X, Y, Width and Height is floored on its own, so the right edge can fall
            // short of the input: X 0.6 with Width 1.6 gives 0 and 1, ending at 1 rather than 2.2.
            return new Int32Rect((int)Math.Floor(rect.X), (int)Math.Floor(rect.Y), (int)Math.Floor(rect.Width), (int)Math.Floor(rect.Height));
        }

        public static Int32Rect AsInt32RectRound(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;
            // Each field is rounded separately with half-to-even rounding, not by corners: X 0.5
            // and Width 2.5 become 0 and 2.
            return new Int32Rect((int)Math.Round(rect.X), (int)Math.Round(rect.Y), (int)Math.Round(rect.Width), (int)Math.Round(rect.Height));
        }

        public static Int32Rect AsInt32RectCeiling(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;
            // Each field is ceiled on its own, so the origin moves right or down while the size
            // grows independently of it.
            return new Int32Rect((int)Math.Ceiling(rect.X), (int)Math.Ceiling(rect.Y), (int)Math.Ceiling(rect.Width), (int)Math.Ceiling(rect.Height));
        }

        /// <summary>
        /// Rounds inward: the ceiling of the top-left and the floor of the bottom-right give the
        /// largest integer rect inside the input. Example: (0.5, 0.5, 2, 2) becomes (1, 1, 1, 1). A
        /// rect such as (0.2, 0, 0.5, 1), which covers no whole column, gives a left of 1 and a
        /// right of 0, so a width of -1 is passed on.
        /// </summary>
        public static Int32Rect AsInt32RectRoundIn(this Rect rect)
        {
            if (rect.IsEmpty)
                return Int32Rect.Empty;
            Int32Point int32PointCeiling = rect.TopLeft.AsInt32PointCeiling();
            Int32Point int32PointTruncate = rect.BottomRight.AsInt32PointTruncate();
            return new Int32Rect(int32PointCeiling.X, int32PointCeiling.Y, int32PointTruncate.X - int32PointCeiling.X, int32PointTruncate.Y - int32PointCeiling.Y);
        }

        /// <summary>
        /// Gives the same result as AsInt32Rect, which repeats the empty check.
        /// </summary>
        public static Int32Rect AsInt32RectRoundOut(this Rect rect) => rect.IsEmpty ? Int32Rect.Empty : rect.AsInt32Rect();

        public static Point Center(this Rect rect) => new Point(rect.X + rect.Width * 0.5, rect.Y + rect.Height * 0.5);

        public static Size Extents(this Rect rect) => new Size(rect.Width * 0.5, rect.Height * 0.5);

        /// <summary>
        /// origin is a fraction of the size, not a position: (0.5, 0.5) is the center and (1, 0)
        /// the top-right; RelativePoint computes the same thing.
        /// </summary>
        public static Point Center(this Rect rect, Point origin) => new Point(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);

        /// <summary>
        /// Width over Height: 16 by 9 gives about 1.78, and a zero height gives infinity or NaN.
        /// </summary>
        public static double Aspect(this Rect rect) => rect.Width / rect.Height;

        public static Point RelativePoint(this Rect rect, Point origin) => new Point(rect.X + rect.Width * origin.X, rect.Y + rect.Height * origin.Y);

        public static Point RelativePoint(this Rect rect, double x, double y) => new Point(rect.X + rect.Width * x, rect.Y + rect.Height * y);

        public static Point TopLeft(this Rect rect) => new Point(rect.X, rect.Y);

        public static Point TopRight(this Rect rect) => new Point(rect.X + rect.Width, rect.Y);

        public static Point BottomLeft(this Rect rect) => new Point(rect.X, rect.Y + rect.Height);

        public static Point BottomRight(this Rect rect) => new Point(rect.X + rect.Width, rect.Y + rect.Height);

        public static Point TopCenter(this Rect rect) => new Point(rect.X + rect.Width * 0.5, rect.Y);

        public static Point BottomCenter(this Rect rect) => new Point(rect.X + rect.Width * 0.5, rect.Y + rect.Height);

        public static Point MiddleLeft(this Rect rect) => new Point(rect.X, rect.Y + rect.Height * 0.5);

        public static Point MiddleRight(this Rect rect) => new Point(rect.X + rect.Width, rect.Y + rect.Height * 0.5);

        public static Rect Inflate(this Rect rect, Thickness thickness) => rect.Inflate(thickness.Left, thickness.Top, thickness.Right, thickness.Bottom);

        /// <summary>
        /// Rect is a struct, so the edits apply to a local copy and the caller's rect is untouched.
        /// An empty rect throws InvalidOperationException. ltrb is applied on every side: (0, 0,
        /// 10, 4) with 1 becomes (-1, -1, 12, 6).
        /// </summary>
        public static Rect Inflate(this Rect r, double ltrb)
        {
            Rect emptyRect = r;
            if (emptyRect.IsEmpty)
                throw new InvalidOperationException("Cannot Call Method");
            emptyRect.X = emptyRect.X - ltrb;
            emptyRect.Y = emptyRect.Y - ltrb;
            emptyRect.Width = emptyRect.Width + ltrb * 2.0;
            emptyRect.Height = emptyRect.Height + ltrb * 2.0;
            if (emptyRect.Width < 0.0 || emptyRect.Height < 0.0)
                emptyRect = Rect.Empty;
            return emptyRect;
        }

        /// <summary>
        /// Each side moves out by its own amount, so width grows by left plus right and height by
        /// top plus bottom: (0, 0, 10, 10) with 1, 2, 3, 4 becomes (-1, -2, 14, 16).
        /// </summary>
        public static Rect Inflate(this Rect r, double left, double top, double right, double bottom)
        {
            Rect emptyRect = r;
            if (emptyRect.IsEmpty)
                throw new InvalidOperationException("Cannot Call Method");
            emptyRect.X = emptyRect.X - left;
            emptyRect.Y = emptyRect.Y - top;
            emptyRect.Width = emptyRect.Width + left;
            emptyRect.Width = emptyRect.Width + right;
            emptyRect.Height = emptyRect.Height + top;
            emptyRect.Height = emptyRect.Height + bottom;
            if (emptyRect.Width < 0.0 || emptyRect.Height < 0.0)
                emptyRect = Rect.Empty;
            return emptyRect;
        }

        public static Rect GetStretchedRect(this Rect rect, Rect targetRect, Stretch mode)
        {
            // The stroke is fixed at 0, so scatchPositionX is -rect.X and the X sum reduces to
            // targetRect.X. The result therefore starts at the target's top-left rather than being
            // centered. Example: target (5, 5, 200, 100) and rect (10, 20, 50, 50) under Uniform
            // give factors 4 and 2, both become 2, and the result is (5, 5, 100, 100).
            GetScatchVariables(mode, 0.0, targetRect.Size, rect, out _, out _, out double scatchPositionX, out double scatchPositionY, out Size scatchedSize);
            return new Rect(targetRect.X + rect.X + scatchPositionX, targetRect.Y + rect.Y + scatchPositionY, scatchedSize.Width, scatchedSize.Height);
        }

        public static Rect GetStretchedBounds(this Rect rect, Rect bounds, Stretch mode)
        {
            // The roles swap here: this rect's size is the area and bounds is the content, and the
            // scaled size is centered in this rect. Example: rect (0, 0, 200, 100) with bounds 50
            // by 50 under Uniform gives 100 by 100 placed at (50, 0).
            GetScatchVariables(mode, 0.0, rect.Size, bounds, out _, out _, out _, out _, out Size scatchedSize);
            return new Rect(rect.X + (rect.Width - scatchedSize.Width) * 0.5, rect.Y + (rect.Height - scatchedSize.Height) * 0.5, scatchedSize.Width, scatchedSize.Height);
        }

        public static Rect GetStretchedRectAndMatrix(
          this Rect rect,
          Rect targetRect,
          Stretch mode,
          out Media.Matrix matrix)
        {
            GetScatchVariables(mode, 0.0, targetRect.Size, rect, out double scatchWidth, out double scatchHeight, out double scatchPositionX, out double scatchPositionY, out Size scatchedSize);
            // The scale is applied about rect's top-left so that point stays fixed. The
            // translation comes afterwards so it is not scaled; together they move rect's top-left
            // to (0, 0). targetRect's offset is not in the matrix, only in the returned rect.
            matrix = Media.Matrix.Identity;
            // The scale uses the horizontal and vertical factors; under Uniform or UniformToFill
            // the two factors are equal.
            matrix.ScaleAt(scatchWidth, scatchHeight, rect.Location.X, rect.Location.Y);
            matrix.Translate(scatchPositionX, scatchPositionY);
            return new Rect(targetRect.X + rect.X + scatchPositionX, targetRect.Y + rect.Y + scatchPositionY, scatchedSize.Width, scatchedSize.Height);
        }

        public static Rect Constrain(this Rect rect, Rect otherRect, bool canRotate = true) => rect.Constrain(otherRect.Aspect(), canRotate);

        public static Rect Constrain(this Rect rect, Size size, bool canRotate = true) => rect.Constrain(size.Aspect(), canRotate);

        /// <summary>
        /// Size.Constrain fits the size to the aspect with zoomToFill false, then the result is
        /// recentered on the original center, so it lies inside the input.
        /// </summary>
        public static Rect Constrain(this Rect rect, double aspect, bool canRotate = true)
        {
            Size size = rect.Size.Constrain(aspect, canRotate);
            Point point = rect.Center();
            return new Rect(point.X - size.Width * 0.5, point.Y - size.Height * 0.5, size.Width, size.Height);
        }

        /// <summary>
        /// Maps a rect into the coordinates of the canvas after a quarter turn; 90 and 270 swap
        /// width and height. Example: canvas 100 by 50 with rect (10, 5, 20, 10) gives (35, 10, 10,
        /// 20) at 90, (70, 35, 20, 10) at 180 and (5, 70, 10, 20) at 270. Any other angle,
        /// including -90 or 360, throws InvalidOperationException.
        /// </summary>
        public static Rect Rotate(
          this Rect sourceRect,
          int angle,
          int unrotatedCanvasWidth,
          int unrotatedCanvasHeight)
        {
            switch (angle)
            {
                case 0:
                case 90:
                case 180:
                case 270:
                    if (angle == 90)
                        return new Rect(unrotatedCanvasHeight - sourceRect.Bottom, sourceRect.X, sourceRect.Height, sourceRect.Width);
                    if (angle == 180)
                        return new Rect(unrotatedCanvasWidth - sourceRect.Right, unrotatedCanvasHeight - sourceRect.Bottom, sourceRect.Width, sourceRect.Height);
                    return angle == 270 ? new Rect(sourceRect.Y, unrotatedCanvasWidth - sourceRect.Right, sourceRect.Height, sourceRect.Width) : sourceRect;
                default:
                    throw new InvalidOperationException("Angle must be 0°, 90°, 180° or 270°");
            }
        }

        /// <summary>
        /// The target is placed at the origin, so with a stroke of 0 the result starts at (0, 0).
        /// </summary>
        public static Rect GetStretchedRect(this Rect rect, Size availableSize, Stretch mode) => rect.GetStretchedRect(new Rect(0.0, 0.0, availableSize.Width, availableSize.Height), mode);

        /// <summary>
        /// Computes the Stretch result for the content rect fitted into size, with strokeThickness
        /// reserved around it. scatchWidth and scatchHeight come out as scale factors. The
        /// positions are the offset that places rect's left and top at half the stroke.
        /// scatchedSize is the scaled rect plus the stroke.
        /// </summary>
        internal static void GetScatchVariables(
          Stretch mode,
          double strokeThickness,
          Size size,
          Rect rect,
          out double scatchWidth,
          out double scatchHeight,
          out double scatchPositionX,
          out double scatchPositionY,
          out Size scatchedSize)
        {
            if (!rect.IsEmpty)
            {
                double halfStroke = strokeThickness / 2.0;
                bool hasZeroDimension = false;
                // The space for the content shrinks by the full stroke, never below 0.
                scatchWidth = Math.Max(size.Width - strokeThickness, 0.0);
                scatchHeight = Math.Max(size.Height - strokeThickness, 0.0);
                scatchPositionX = halfStroke - rect.Left;
                scatchPositionY = halfStroke - rect.Top;
                // double.Epsilon is the smallest positive double, so practically any positive
                // width passes this test. A zero or negative width leaves the factor at 1 instead
                // of dividing by it.
                if (rect.Width > scatchWidth * double.Epsilon)
                {
                    scatchWidth /= rect.Width;
                }
                else
                {
                    scatchWidth = 1.0;
                    // Only an exact zero marks a zero dimension; a negative width takes the factor
                    // of 1 without setting the flag.
                    if (rect.Width == 0.0)
                        hasZeroDimension = true;
                }
                if (rect.Height > scatchHeight * double.Epsilon)
                {
                    scatchHeight /= rect.Height;
                }
                else
                {
                    scatchHeight = 1.0;
                    if (rect.Height == 0.0)
                        hasZeroDimension = true;
                }
                // Stretch.None keeps the identity scale. A zero-size dimension keeps the factors
                // independent, since uniform scaling of a line would be undefined.
                if (mode == Stretch.None)
                {
                    scatchWidth = scatchHeight = 1.0;
                }
                else if (mode != Stretch.Fill && !hasZeroDimension)
                {
                    if (mode == Stretch.Uniform)
                    {
                        // Uniform takes the smaller factor to fit inside; otherwise
                        // (UniformToFill) it takes the larger to cover.
                        if (scatchHeight > scatchWidth)
                            scatchHeight = scatchWidth;
                        else
                            scatchWidth = scatchHeight;
                    }
                    else if (scatchWidth > scatchHeight)
                        scatchHeight = scatchWidth;
                    else
                        scatchWidth = scatchHeight;
                }
                // Example: size 200 by 100, rect 50 by 50, stroke 0. Uniform turns factors 4 and 2
                // into 2 and 2, giving 100 by 100; UniformToFill gives 4 and 4 and 200 by 200.
                scatchedSize = new Size(rect.Width * scatchWidth + strokeThickness, rect.Height * scatchHeight + strokeThickness);
            }
            else
            {
                // An empty rect yields identity factors, no offset and a zero size.
                scatchWidth = scatchHeight = 1.0;
                scatchPositionX = scatchPositionY = 0.0;
                scatchedSize = new Size(0.0, 0.0);
            }
        }
    }
}
#pragma warning restore 1591
