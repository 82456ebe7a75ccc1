/*
 * Converts between WPF geometries and plain point lists called line strips, measures
 * point-to-strip distances, clips strips to a rectangle, and provides tolerance-based numeric and
 * matrix checks plus a path point-count estimate. GetLineStrips turns a flattened PathGeometry
 * into strips. ClipGeometry and the distance methods work on those strips, and
 * GetGeometryFromLineStrips rebuilds a stroke-only geometry from them. The distance methods
 * compare squared distances, squaring a finite threshold once on entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;

namespace SolneVo.Mathematics
{
    public static class GeometryUtils
    {
        public static StreamGeometry GetGeometryFromLineStrips(List<List<Point>> lineStrips)
        {
            // A null list makes the comparison false, so both null and empty input return null
            // rather than an empty geometry.
            if (lineStrips?.Count > 0)
            {
                var geom = new StreamGeometry();

                using (StreamGeometryContext ctx = geom.Open())
                {
                    foreach (List<Point> lineStrip in lineStrips)
                    {
                        // Each strip needs at least one point, since the List indexer throws on an
                        // empty strip. Figures are open and unfilled, so the result only draws
                        // strokes.
                        ctx.BeginFigure(lineStrip[0], isFilled: false, isClosed: false);
                        ctx.PolyLineTo(lineStrip.Skip(1).ToArray(), isStroked: true, isSmoothJoin: true);
                    }
                }

                // Freezing makes the geometry unmodifiable, which lets it be shared across
                // threads.
                geom.Freeze();

                return geom;
            }

            return null;
        }

        /// <summary>
        /// Reads only LineSegment and PolyLineSegment, which is what a flattened geometry holds.
        /// Other segment kinds are skipped and do not move the pen. A strip is a run of consecutive
        /// stroked segments. An unstroked segment ends the current strip, and every figure ends its
        /// own strip.
        /// </summary>
        public static List<List<Point>> GetLineStrips(this PathGeometry flattenedPathGeometry)
        {
            var lineStrips = new List<List<Point>>();

            foreach (PathFigure figure in flattenedPathGeometry.Figures)
            {
                var current = new List<Point>();
                // Pen position, used as the first point of a strip when a stroked segment starts
                // one.
                Point lastPoint = figure.StartPoint;

                foreach (PathSegment segment in figure.Segments)
                {
                    var lineSegment = segment as LineSegment;
                    if (lineSegment != null)
                    {
                        if (lineSegment.IsStroked)
                        {
                            if (current.Count == 0)
                            {
                                // Example: a figure starting at (0,0) with a stroked line to (1,0)
                                // gives the strip [(0,0),(1,0)].
                                current.Add(lastPoint);
                            }
                            current.Add(lineSegment.Point);
                        }
                        else if (current.Count > 0)
                        {
                            // Example: stroked to A, unstroked to B, stroked to C yields [start,A]
                            // and [B,C].
                            lineStrips.Add(current);
                            current = new List<Point>();
                        }

                        lastPoint = lineSegment.Point;
                    }
                    else
                    {
                        var polyLineSegment = segment as PolyLineSegment;
                        if (polyLineSegment != null)
                        {
                            if (polyLineSegment.IsStroked)
                            {
                                foreach (Point point in polyLineSegment.Points)
                                {
                                    if (current.Count == 0)
                                    {
                                        current.Add(lastPoint);
                                    }
                                    current.Add(point);
                                }
                            }
                            else if (current.Count > 0)
                            {
                                lineStrips.Add(current);
                                current = new List<Point>();
                            }

                            // The pen moves to the polyline's last point whether or not it was
                            // stroked. An empty Points collection would make this index -1 and
                            // throw.
                            lastPoint = polyLineSegment.Points[polyLineSegment.Points.Count - 1];
                        }
                    }
                }

                // The figure's IsClosed flag is not read, so no edge back to StartPoint is added.
                if (current.Count > 0)
                {
                    lineStrips.Add(current);
                }
            }

            return lineStrips;
        }

        /// <summary>
        /// Returns double.MaxValue when the strip has fewer than two points. The threshold is a
        /// squared distance. Once any segment comes within it, scanning stops, so the result is
        /// then at most the threshold but not necessarily the minimum.
        /// </summary>
        public static double GetPointToLineStripDistanceSquared(Point p, List<Point> lineStrip, double stopThresholdSquared = double.PositiveInfinity)
        {
            double result = double.MaxValue;
            if (IsFinite(stopThresholdSquared))
            {
                for (int i = 1; i < lineStrip.Count; i++)
                {
                    // O(n)
                    result = Math.Min(result, CollisionHelper.ClosestPointDistanceSquaredOnLineSegment(p, lineStrip[i - 1], lineStrip[i]));
                    if (result <= stopThresholdSquared)
                    {
                        break;
                    }
                }
            }
            else
            {
                for (int i = 1; i < lineStrip.Count; i++)
                {
                    // O(n)
                    result = Math.Min(result, CollisionHelper.ClosestPointDistanceSquaredOnLineSegment(p, lineStrip[i - 1], lineStrip[i]));
                }
            }

            return result;
        }

        public static double GetPointToLineStripDistance(Point p, List<Point> lineStrip, double stopThreshold = double.PositiveInfinity)
        {
            if (IsFinite(stopThreshold))
            {
                // Example: a threshold of 3 becomes 9 so it can be compared with squared
                // distances.
                stopThreshold *= stopThreshold;
            }

            return Math.Sqrt(GetPointToLineStripDistanceSquared(p, lineStrip, stopThreshold));
        }

        /// <summary>
        /// Stops at the first strip within the threshold. With an infinite threshold,
        /// Enumerable.Min throws on an empty list. With a finite one, an empty list returns the
        /// square root of double.MaxValue.
        /// </summary>
        public static double GetPointToLineStripsDistance(Point p, List<List<Point>> lineStrips, double stopThreshold = double.PositiveInfinity)
        {
            double result = double.MaxValue;
            if (IsFinite(stopThreshold))
            {
                stopThreshold *= stopThreshold;
                for (var ii = 0; ii < lineStrips.Count; ii++)
                {
                    // O(n)
                    result = Math.Min(result, GetPointToLineStripDistanceSquared(p, lineStrips[ii], stopThreshold));
                    if (result <= stopThreshold)
                    {
                        break;
                    }
                }
            }
            else
            {
                result = lineStrips.Min(lineStrip => GetPointToLineStripDistanceSquared(p, lineStrip));
            }

            return Math.Sqrt(result);
        }

        /// <summary>
        /// Each segment is handed by ref to CollisionHelper.RectLineIntersect, and the updated
        /// endpoints are used as the clipped segment. A clipped segment joins the current output
        /// strip when it starts where that strip ends. Otherwise it begins a new strip. Null strips
        /// and strips with fewer than two points are dropped.
        /// </summary>
        public static List<List<Point>> ClipGeometry(List<List<Point>> geometry, Rect clipRect)
        {
            var result = new List<List<Point>>();

            foreach (List<Point> lineStrip in geometry)
            {
                if (lineStrip != null && lineStrip.Count >= 2)
                {
                    var list = new List<Point>();

                    for (int i = 1; i < lineStrip.Count; i++)
                    {
                        Point p1 = lineStrip[i - 1];
                        Point p2 = lineStrip[i];

                        if (CollisionHelper.RectLineIntersect(clipRect, ref p1, ref p2))
                        {
                            if (list.Count == 0)
                            {
                                list.Add(p1);
                                list.Add(p2);
                            }
                            else if (p1.IsClose(list[list.Count - 1]))
                            {
                                // Skips an endpoint equal to the previous one so strips carry no
                                // duplicate points.
                                if (!p2.IsClose(list[list.Count - 1]))
                                {
                                    list.Add(p2);
                                }
                            }
                            else
                            {
                                // A strip that leaves the rectangle and re-enters without a fully
                                // outside segment still splits here, because the clipped start no
                                // longer meets the previous end.
                                result.Add(list);
                                list = new List<Point>();
                                list.Add(p1);
                                list.Add(p2);
                            }
                        }
                        else
                        {
                            // A segment entirely outside ends the current strip.
                            if (list.Count > 0)
                            {
                                result.Add(list);
                                list = new List<Point>();
                            }
                        }
                    }

                    if (list.Count > 0)
                    {
                        result.Add(list);
                    }
                }
            }

            // Returns null rather than an empty list when nothing lies inside the rectangle.
            return result.Count != 0 ? result : null;
        }

        public static bool IsOne(double value)
        {
            // Absolute tolerance of 0.00002, the same one IsZero uses.
            return Math.Abs(value - 1.0) < 0.00002;
        }

        public static bool IsZero(double value)
        {
            return Math.Abs(value) < 0.00002;
        }

        public static bool IsFinite(double value)
        {
            // Only infinities fail, so NaN counts as finite.
            return !double.IsInfinity(value);
        }

        public static bool IsFinite(Point point)
        {
            return !double.IsInfinity(point.X) && !double.IsInfinity(point.Y);
        }

        public static bool IsFinite(Size size)
        {
            return !double.IsInfinity(size.Width) && !double.IsInfinity(size.Height);
        }

        public static bool IsFinite(Rect rect)
        {
            return !double.IsInfinity(rect.X) && !double.IsInfinity(rect.Y) && !double.IsInfinity(rect.Width) && !double.IsInfinity(rect.Height);
        }

        public static bool IsIdentity(Matrix mat)
        {
            if (mat.IsIdentity)
            {
                return true;
            }

            // Tolerant comparison, so a matrix with rounding error such as M11 = 0.999999 still
            // counts as identity.
            return (IsOne(mat.M11) && IsZero(mat.M12) && IsZero(mat.M21) && IsOne(mat.M22) && IsZero(mat.OffsetX) && IsZero(mat.OffsetY));
        }

        public static bool IsIdentity(Transform transform)
        {
            // A null transform is treated as no transform at all.
            if (transform == null)
            {
                return true;
            }

            return IsIdentity(transform.Value);
        }

        /// <summary>
        /// True only for a whole multiple of at least one. IsMultipleOf(6,2) gives a=3 and b=3, so
        /// true. (1,2) gives a=0.5, which Math.Round takes to 0, so false. (-4,2) gives b=-2, so
        /// false. When v2 is near zero, only a near-zero v1 matches.
        /// </summary>
        public static bool IsMultipleOf(double v1, double v2)
        {
            if (IsZero(v2))
            {
                return IsZero(v1);
            }

            double a = v1 / v2;
            double b = Math.Round(a);
            return b >= 1.0 && IsZero(a - b);
        }

        /// <summary>
        /// Computes sqrt(x*x+y*y) by factoring out the larger leg, so the squares cannot overflow.
        /// Example: (3,4) gives z=0.75 and 4*sqrt(1.5625)=5. A leg under 0.00002 is treated as zero
        /// and the other leg is returned.
        /// </summary>
        public static double Hypotenuse(double x, double y)
        {
            x = Math.Abs(x);
            y = Math.Abs(y);

            if (IsZero(x))
            {
                return y;
            }
            if (IsZero(y))
            {
                return x;
            }
            if (y < x)
            {
                double swap = x;
                x = y;
                y = swap;
            }

            double z = x / y;
            return y * Math.Sqrt(z * z + 1.0);
        }

        public static double GetScale(Matrix trans)
        {
            // Takes the larger axis scale, so a non-uniform matrix reports its stronger stretch.
            return Math.Max(GetScaleX(trans), GetScaleY(trans));
        }

        public static double GetScaleX(Matrix matrix)
        {
            // X scale is the length of the vector (M11, M21). GetScaleY uses (M12, M22).
            return GeometryUtils.Hypotenuse(matrix.M11, matrix.M21);
        }

        public static double GetScaleY(Matrix matrix)
        {
            return GeometryUtils.Hypotenuse(matrix.M12, matrix.M22);
        }

        /// <summary>
        /// Uniform means both row vectors have equal squared length and are perpendicular: rotation
        /// plus equal scale, possibly mirrored. Example: M11=2, M22=2, others 0 gives lengths 4 and
        /// 4 and dot 0, so scale=2 and true. Scale stays 1 when lengths differ but is set even when
        /// the dot test fails.
        /// </summary>
        public static bool HasUniformScale(Matrix mat, out double scale)
        {
            scale = 1.0;
            double sqrNormX = mat.M11 * mat.M11 + mat.M12 * mat.M12;
            double sqrNormY = mat.M21 * mat.M21 + mat.M22 * mat.M22;

            if (IsZero(sqrNormX - sqrNormY))
            {
                double dot = mat.M11 * mat.M21 + mat.M12 * mat.M22;
                scale = Math.Sqrt(sqrNormX);
                return IsZero(dot);
            }

            return false;
        }

        public static Point MapPoint(Rect bounds, Point p)
        {
            // p is read as a fraction of bounds. Example: (0.5,0.5) in bounds (10,20,100,50) gives
            // (60,45).
            return new Point(bounds.Left + p.X * bounds.Width, bounds.Top + p.Y * bounds.Height);
        }

        /// <summary>
        /// A null clip counts as overlapping. Strict comparisons mean rectangles that only touch at
        /// an edge are not disjoint.
        /// </summary>
        public static bool Disjoint(Geometry clip, Rect rect)
        {
            if (clip == null)
            {
                return false;
            }

            Rect bounds = clip.Bounds;

            return bounds.Left > rect.Right ||
                   bounds.Right < rect.Left ||
                   bounds.Top > rect.Bottom ||
                   bounds.Bottom < rect.Top;
        }

        public static int GetPathPointCount(PathGeometry geometry)
        {
            int result = 0;

            for (int i = 0; i < geometry.Figures.Count; i++)
            {
                PathFigure path = geometry.Figures[i];
                if (path != null)
                {
                    result += GeometryUtils.GetPathPointCount(path);
                }
            }

            return result;
        }

        public static int GetPathPointCount(PathFigure figure)
        {
            // Each figure counts two points before its segments.
            var result = 2;

            for (int i = 0; i < figure.Segments.Count; i++)
            {
                PathSegment segment = figure.Segments[i];
                if (segment != null)
                {
                    result += GeometryUtils.GetPathPointCount(segment);
                }
            }

            return result;
        }

        public static int GetPathPointCount(PathSegment segment)
        {
            Type type = segment.GetType();

            if (type == typeof(LineSegment))
            {
                // Line, quadratic and cubic segments each count three regardless of kind.
                return 3;
            }

            if (type == typeof(QuadraticBezierSegment))
            {
                return 3;
            }

            if (type == typeof(BezierSegment))
            {
                return 3;
            }

            if (type == typeof(PolyLineSegment))
            {
                return ((PolyLineSegment)segment).Points.Count;
            }

            if (type == typeof(PolyQuadraticBezierSegment))
            {
                // Integer division rounds up to whole curves. Example: 5 points gives (6/2)*3 = 9.
                return (((PolyQuadraticBezierSegment)segment).Points.Count + 1) / 2 * 3;
            }

            if (type == typeof(PolyBezierSegment))
            {
                // Example: 4 points gives (6/3)*3 = 6.
                return (((PolyBezierSegment)segment).Points.Count + 2) / 3 * 3;
            }

            if (type == typeof(ArcSegment))
            {
                return 12;
            }

            // Unrecognised segment types add nothing, and so does any subclass, since the check is
            // exact.
            return 0;
        }
    }
}
