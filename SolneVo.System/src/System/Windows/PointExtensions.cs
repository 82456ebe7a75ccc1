/*
 * Extension methods on WPF Point: converting to integer points by rounding, flooring or ceiling,
 * one point at a time or over a list, plus vector arithmetic, distances, rotation and
 * interpolation. The segment helpers share one path. ClosestPointFractionLengthOnLineSegment
 * projects a point onto the line through two points and returns the position as a fraction. The
 * other helpers clamp that fraction, interpolate it with Lerp, or measure the distance to the
 * resulting point.
 */
using System.Collections.Generic;

namespace System.Windows;

public static class PointExtensions
{
    /// <summary>
    /// Math.Round defaults to rounding half to even, so 2.5 becomes 2 and 3.5 becomes 4.
    /// </summary>
    public static Int32Point AsInt32Point(this Point point) => new Int32Point((int)Math.Round(point.X), (int)Math.Round(point.Y));

    /// <summary>
    /// Math.Floor rounds toward negative infinity, so -1.5 becomes -2, not -1.
    /// </summary>
    public static Int32Point AsInt32PointTruncate(this Point point) => new Int32Point((int)Math.Floor(point.X), (int)Math.Floor(point.Y));

    public static Int32Point AsInt32PointCeiling(this Point point) => new Int32Point((int)Math.Ceiling(point.X), (int)Math.Ceiling(point.Y));

    public static List<Int32Point> AsInt32Points(this IList<Point> points)
    {
        // Capacity is preset from points.Count, so a null list throws when Count is read; the
        // output keeps the input order.
        var converted = new List<Int32Point>(points.Count);
        foreach (Point point in points)
            converted.Add(point.AsInt32Point());
        return converted;
    }

    public static List<Int32Point> AsInt32PointsTruncate(this IList<Point> points)
    {
        var converted = new List<Int32Point>(points.Count);
        foreach (Point point in points)
            converted.Add(point.AsInt32PointTruncate());
        return converted;
    }

    public static List<Int32Point> AsInt32PointsCeiling(this IList<Point> points)
    {
        var converted = new List<Int32Point>(points.Count);
        foreach (Point point in points)
            converted.Add(point.AsInt32PointCeiling());
        return converted;
    }

    public static bool IsClose(this Point point1, double x, double y) => point1.X.IsClose(x) && point1.Y.IsClose(y);

    public static bool IsClose(this Point point1, Point point2) => point1.X.IsClose(point2.X) && point1.Y.IsClose(point2.Y);

    public static Vector AsVector(this Point point) => new Vector(point.X, point.Y);

    /// <summary>
    /// The square root is left out, which suits comparing distances: (0,0) to (3,4) gives 25 where
    /// Distance gives 5.
    /// </summary>
    public static double DistanceSquared(this Point point1, Point point2)
    {
        double dx = point1.X - point2.X;
        double dy = point1.Y - point2.Y;
        return dx * dx + dy * dy;
    }

    public static Point Add(this Point point, Vector vector) => new Point(point.X + vector.X, point.Y + vector.Y);

    public static Point Min(this Point point1, Point point2) => new Point(Math.Min(point1.X, point2.X), Math.Min(point1.Y, point2.Y));

    public static Point Max(this Point point1, Point point2) => new Point(Math.Max(point1.X, point2.X), Math.Max(point1.Y, point2.Y));

    public static Vector Subtract(this Point point1, Point point2) => new Vector(point1.X - point2.X, point1.Y - point2.Y);

    public static double Distance(this Point point1, Point point2)
    {
        double dx = point1.X - point2.X;
        double dy = point1.Y - point2.Y;
        return Math.Sqrt(dx * dx + dy * dy);
    }

    /// <summary>
    /// Matrix.RotateAt takes the angle in degrees and turns about (centerX, centerY); a fresh
    /// identity matrix on each call means no earlier rotation carries over.
    /// </summary>
    public static Point RotateAt(this Point point, double angle, double centerX, double centerY)
    {
        var rotation = new Media.Matrix();
        rotation.RotateAt(angle, centerX, centerY);
        return rotation.Transform(point);
    }

    public static Point Scale(this Point point, double scaleX, double scaleY) => new Point(point.X * scaleX, point.Y * scaleY);

    public static Point Translate(this Point point, double x, double y) => new Point(point.X + x, point.Y + y);

    /// <summary>
    /// t is not clamped: 0 gives point1, 1 gives point2, 0.5 the midpoint, and values outside 0..1
    /// extrapolate along the line.
    /// </summary>
    public static Point Lerp(this Point point1, Point point2, double t)
    {
        double oneMinusT = 1.0 - t;
        return new Point(oneMinusT * point1.X + t * point2.X, oneMinusT * point1.Y + t * point2.Y);
    }

    public static Point Midpoint(this Point a, Point b) => new Point((a.X + b.X) * 0.5, (a.Y + b.Y) * 0.5);

    /// <summary>
    /// Returns the projection parameter t = (point - lineStart)·(lineEnd - lineStart) / |lineEnd -
    /// lineStart|², unclamped. Example: start (0,0), end (10,0), point (3,5) gives 30 / 100 = 0.3.
    /// When IsZero reports the squared length as zero, the segment is a single point and the result
    /// is NaN, which callers must check.
    /// </summary>
    public static double ClosestPointFractionLengthOnLineSegment(
      Point point,
      Point lineStart,
      Point lineEnd)
    {
        Vector vector = lineEnd.Subtract(lineStart);
        double lengthSquared = vector.LengthSquared;
        return !lengthSquared.IsZero() ? VectorExtensions.Dot(point.Subtract(lineStart), vector) / lengthSquared : double.NaN;
    }

    public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
    {
        double fraction = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
        // For a degenerate segment every point's closest point is lineStart.
        if (double.IsNaN(fraction))
            return lineStart;
        // Clamps to the segment: point (-4,2) on (0,0)-(10,0) has fraction -0.4 and maps to
        // lineStart, and a fraction of 1.2 maps to lineEnd.
        if (fraction <= 0.0)
            return lineStart;
        return fraction >= 1.0 ? lineEnd : lineStart.Lerp(lineEnd, fraction);
    }

    /// <summary>
    /// The fraction is not clamped here, so the result may lie beyond either end. A degenerate
    /// segment passes NaN to Lerp and yields a point with NaN coordinates.
    /// </summary>
    public static Point ClosestPointOnLine(Point point, Point lineStart, Point lineEnd) => lineStart.Lerp(lineEnd, ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd));

    public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd) => point.Distance(ClosestPointOnLineSegment(point, lineStart, lineEnd));

    public static double ClosestPointDistanceSquaredOnLineSegment(
      Point point,
      Point lineStart,
      Point lineEnd)
    {
        return point.DistanceSquared(ClosestPointOnLineSegment(point, lineStart, lineEnd));
    }
}
