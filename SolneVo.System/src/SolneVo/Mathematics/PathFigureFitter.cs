/*
 * Turns a WPF PathFigure made only of straight segments into one smooth PolyBezierSegment. The
 * constructor flattens the figure into a point list, drops back-and-forth spikes and, for closed
 * figures, wraps neighbours around the seam. Fit then calls FitCubic recursively over index ranges
 * of that list. Each call fits one cubic by least squares over chord-length parameters, measures
 * the worst point, and refines the parameters with Newton steps. If the error stays too high, it
 * splits at the worst point and recurses on both halves. The helpers read the shared _points list
 * by index and never change it after construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SolneVo.Mathematics
{
    /// <summary>
    /// Convert a PathFigure with only linearSegments whith a curveFitter to a curvedPathFigure
    /// </summary>
    public class PathFigureFitter
    {
        private readonly List<Point> _points;
        private readonly bool _isClosed;
        private readonly bool _isFilled;

        /// <summary>
        /// Treats two doubles as equal when their difference is within double epsilon times the sum
        /// of their magnitudes plus 10, so values near zero get an absolute tolerance of about
        /// 2.2e-15. For 1 and 1 + 1e-15 the bound is about 2.7e-15, so they count as close.
        /// </summary>
        private bool Double_AreClose(double a, double b)
        {
            if (a == b) return true;

            var m = (Math.Abs(a) + Math.Abs(b) + 10) * 2.220446049250313e-16;

            var z = a - b;

            return -m < z && m > z;
        }

        private bool Point_AreClose(Point a, Point b)
        {
            return Double_AreClose(a.X, b.X) && Double_AreClose(a.Y, b.Y);
        }

        private double Vector_DotProduct(Vector a, Vector b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        private double Point_Distance(Point a, Point b)
        {
            return (a - b).Length;
        }

        /// <summary>
        /// Scale a vector to the desired length
        /// </summary>
        /// <param name="a">a vector</param>
        /// <param name="b">the desired length</param>
        /// <returns></returns>
        private Vector Vector_SetLength(Vector a, double b)
        {
            return a * (b / a.Length);
        }

        /// <summary>
        /// Create a list of sorted points from a PathFigure with only LineSegments
        /// </summary>
        /// <param name="figure">the PathFigure used</param>
        /// <returns>A list of the other points</returns>
        public List<Point> GetPoints(PathFigure figure)
        {
            var points = new List<Point>();
            points.Add(figure.StartPoint);

            foreach (var segment in figure.Segments)
            {
                // Only line and polyline segments are accepted; any other segment type throws
                // NotSupportedException.
                if (segment as LineSegment != null)
                    points.Add((segment as LineSegment).Point);
                else if (segment as PolyLineSegment != null)
                    points.AddRange((segment as PolyLineSegment).Points);
                else
                    throw new NotSupportedException();
            }

            //Filter Points
            for (int i = points.Count - 2; i-- > 0;)
            {
                // Walking backward from the end, each pass compares a point with the one two
                // places later. When they coincide, the middle point and the repeat are removed,
                // so a spike A, B, A collapses to A. The index is then clamped because the list
                // has shrunk by two.
                Point p = points[i + 2];
                Point p0 = points[i];
                if (Point_AreClose(p, p0))
                {
                    points.RemoveAt(i + 1);
                    points.RemoveAt(i + 1);
                    i = Math.Min(i, points.Count - 2);
                }
            }
            // For a closed figure, a final point equal to the start is dropped. The last point is
            // then put in front and the original start appended, so A, B, C becomes C, A, B, C, A,
            // and the fit has neighbours on both sides of the seam.
            if (figure.IsClosed)
            {
                if (Point_AreClose(points.Last(), points[0]))
                    points.RemoveAt(points.Count - 1);

                points.Insert(0, points.Last());
                points.Add(points[1]);
            }

            return points;
        }

        /// <summary>
        /// Construct a FigureFitter with a PathFigure
        /// </summary>
        /// <param name="figure">the PathFigure used</param>
        public PathFigureFitter(PathFigure figure)
        {
            // The points are copied here, once, so later changes to the source figure do not
            // affect the fit.
            _isClosed = figure.IsClosed;
            _isFilled = figure.IsFilled;

            _points = GetPoints(figure);
        }

        /// <summary>
        /// Fit the curve following an error
        /// A low error create more control point, meanning more accurate fitted Curve
        /// </summary>
        /// <param name="error">the allowed error</param>
        /// <returns>a fitted PathFigure</returns>
        public PathFigure Fit(double error = 2.5)
        {
            var currentPoints = _points;

            var pointCount = _points.Count;
            var pf = new PathFigure { IsClosed = _isClosed, IsFilled = _isFilled };

            // An empty point list gives a figure with the default start point, and a single point
            // gives a start point with no segments.
            if (pointCount > 0)
            {
                pf.StartPoint = _points[0];

                if (pointCount > 1)
                {
                    var seg = new PolyBezierSegment();
                    pf.Segments.Add(seg);
                    // The end tangents point into the curve: tHat1 runs from point 0 toward point
                    // 1, and tHat2 runs from the last point back toward the one before it.
                    FitCubic(seg, error, 0, pointCount - 1, currentPoints[1] - currentPoints[0], currentPoints[pointCount - 2] - currentPoints[pointCount - 1]);

                    if (_isClosed)
                    {
                        //fix closing points
                        var ctrlPointsOffset = (Point)(((Vector)pf.StartPoint + (Vector)seg.Points.Last()) * 0.5);
                        // The wrapped list begins at the original last point and ends at the
                        // original first point. Both ends are moved to the midpoint between them,
                        // so the closing join lies on that edge.
                        pf.StartPoint = ctrlPointsOffset;
                        seg.Points[seg.Points.Count - 1] = ctrlPointsOffset;
                    }
                }
            }

            return pf;
        }

        /// <summary>
        /// Appends one or more cubics covering points first..last to seg, each as three points: two
        /// control points and its end point, with the start being the previous end. tHat2 points
        /// backward from the last point, as in Fit.
        /// </summary>
        private void FitCubic(PolyBezierSegment seg, double error, int first, int last, Vector tHat1, Vector tHat2)
        {
            // With only two points, the control points sit a third of the chord along each
            // tangent.
            if (last - first == 1)
            {
                var p0 = _points[first];
                var p3 = _points[last];
                double dist = (p0 - p3).Length / 3.0;
                seg.Points.Add(p0 + tHat1 * dist / tHat1.Length);
                seg.Points.Add(p3 + tHat2 * dist / tHat2.Length);
                seg.Points.Add(p3);
                return;
            }

            var u = ChordLengthParameterize(first, last);

            // Refining continues only while the error keeps dropping below this bound. It starts
            // at 6.25 for error 2.5, and at 0.5 for error 0.5.
            double errorAtSplit = Math.Max(error, error * error);
            int splitPoint = 0;

            bool canFixTan = true;

            // Makes at most five rounds of fitting, measuring and reparameterizing.
            for (int i = 0; i <= 4; i++)
            {
                var bezier = GenerateBezier(first, last, u, tHat1, tHat2);
                //Find Max deviation of Points to fitted curve
                var maxError = FindMaxError(first, last, bezier, u);

                // FindMaxError reports a squared distance, which is compared with error as it
                // stands. A fit is accepted only if the last Newton pass kept the parameters
                // increasing.
                if (maxError.Item1 < error & canFixTan)
                {
                    seg.Points.Add(bezier[1]);
                    seg.Points.Add(bezier[2]);
                    seg.Points.Add(bezier[3]);
                    return;
                }

                splitPoint = maxError.Item2;

                // Stops refining once the error no longer shrinks; otherwise errorAtSplit tracks
                // the latest error.
                if (maxError.Item1 >= errorAtSplit)
                    break;

                canFixTan = FixTan(first, last, u, bezier);
                errorAtSplit = maxError.Item1;
            }

            // The split is always interior, so both neighbours exist. The tangent there runs from
            // the next point toward the previous one; the left half ends along it and the right
            // half starts along its negation, which keeps the join smooth.
            var ctrlPoint = _points[splitPoint - 1] - _points[splitPoint + 1];
            FitCubic(seg, error, first, splitPoint, tHat1, ctrlPoint);
            FitCubic(seg, error, splitPoint, last, -ctrlPoint, tHat2);
        }

        /// <summary>
        /// Runs the same search as the cubic version, but each accepted piece adds only its end
        /// point, giving a polyline through the split points and the last point.
        /// </summary>
        private void FitCubic(PolyLineSegment seg, double err, int first, int last, Vector tHat1, Vector tHat2)
        {
            if (last - first == 1)
            {
                var p3 = _points[last];
                seg.Points.Add(p3);

                return;
            }

            var u = ChordLengthParameterize(first, last);

            double errorAtSplit = Math.Max(err, err * err);
            int splitPoint = 0;

            bool canFixTan = true;

            for (int i = 0; i <= 4; i++)
            {
                var bezier = GenerateBezier(first, last, u, tHat1, tHat2);
                //Find Max deviation of Points to fitted curve
                var maxError = FindMaxError(first, last, bezier, u);

                if (maxError.Item1 < err & canFixTan)
                {
                    seg.Points.Add(bezier[3]);


                    return;
                }

                splitPoint = maxError.Item2;

                if (maxError.Item1 >= errorAtSplit)
                    break;

                canFixTan = FixTan(first, last, u, bezier);
                errorAtSplit = maxError.Item1;
            }

            var ctrlPoint = _points[splitPoint - 1] - _points[splitPoint + 1];
            FitCubic(seg, err, first, splitPoint, tHat1, ctrlPoint);
            FitCubic(seg, err, splitPoint, last, -ctrlPoint, tHat2);
        }

        /// <summary>
        /// Runs one Newton step on every parameter in place, including both ends. Returns false if
        /// the values are no longer strictly increasing, which blocks acceptance in FitCubic.
        /// </summary>
        private bool FixTan(int first, int last, List<double> u, Point[] curve)
        {
            const double tolerance = 1e-12;

            for (int i = first; i <= last; i++)
            {
                u[i - first] = FixTanOneIteration(curve, _points[i], u[i - first], tolerance);
            }

            //verify monotoniously increasing
            for (int i = 1; i < u.Count; i++)
            {
                if (u[i] <= u[i - 1])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Takes a Newton step on f(u) = (Q(u) − P)·Q′(u), which is zero where Q(u) is the curve
        /// point nearest P. curve1 and curve2 hold the control points of Q′ and Q″.
        /// </summary>
        private double FixTanOneIteration(Point[] curve, Point point, double u, double epsilon)
        {
            Point[] curve1 = new Point[curve.Length - 1],
                curve2 = new Point[curve.Length - 2];

            for (int i = 0; i <= curve.Length - 2; i++)
            {
                curve1[i] = (Point)((curve[i + 1] - curve[i]) * 3.0);
            }

            for (int i = 0; i <= curve1.Length - 2; i++)
            {
                curve2[i] = (Point)((curve1[i + 1] - curve1[i]) * 2.0);
            }

            Point p = EvaluateBezier(3, curve, u), p1 = EvaluateBezier(2, curve1, u), p2 = EvaluateBezier(1, curve2, u);

            var diff = p - point;
            double denominator = Vector_DotProduct((Vector)p1, (Vector)p1) + Vector_DotProduct(diff, (Vector)p2);
            // When the derivative is near zero, the step is skipped and u is kept.
            if (Math.Abs(denominator) < epsilon)
            {
                return u;
            }

            // u-(f(u)/(p-d)) = u-(dot((P-D),p3)/((dot(p3,p3))+dot((P-D),p4)))
            return u - Vector_DotProduct(diff, (Vector)p1) / denominator;
        }

        /// <summary>
        /// Parameters are cumulative point-to-point distances divided by the total length, so
        /// (0,0), (3,0), (3,4) give 0, 3/7 and 1.
        /// </summary>
        private List<double> ChordLengthParameterize(int first, int last)
        {
            var u = new List<double>();
            u.Add(0.0);
            for (int i = first + 1; i <= last; i++)
            {
                u.Add(u[i - first - 1] + (_points[i] - _points[i - 1]).Length);
            }

            for (int i = 1, len = last - first; i <= len; i++)
            {
                u[i] /= u[len];
            }

            return u;
        }

        /// <summary>
        /// Checks only interior points, since both ends are interpolated, and returns the largest
        /// squared distance with its index. Because the test is &gt;=, a later point wins a tie.
        /// From FitCubic, last − first is at least 2, so the initial split value is always
        /// replaced.
        /// </summary>
        public Tuple<double, int> FindMaxError(int first, int last, Point[] curve, List<double> u)
        {
            var splitPoint = (last - first + 1) / 2;
            var maxDist = 0.0;

            for (int i = first + 1; i < last; i++)
            {
                var p = EvaluateBezier(3, curve, u[i - first]);
                var v = p - _points[i];
                var dist = v.X * v.X + v.Y * v.Y;
                if (dist >= maxDist)
                {
                    maxDist = dist;
                    splitPoint = i;
                }
            }

            return new Tuple<double, int>(maxDist, splitPoint);
        }

        /// <summary>
        /// Evaluates by de Casteljau on a copy, so the caller's control points stay unchanged.
        /// Degree 3 reads four points, 2 reads three and 1 reads two.
        /// </summary>
        private Point EvaluateBezier(int degree, Point[] v, double t)
        {
            var vTemp = v.ToArray();
            for (int i = 1; i <= degree; i++)
            {
                for (int j = 0; j <= degree - i; j++)
                {
                    vTemp[j] = (Point)((Vector)vTemp[j] * (1.0 - t) + (Vector)vTemp[j + 1] * t);
                }
            }

            return vTemp[0];
        }

        /// <summary>
        /// Keeps both end points and the tangent directions and solves for the handle lengths
        /// alpha1 and alpha2 by least squares. Each point adds to the 2×2 normal matrix a and the
        /// right side x, using its Bernstein weights and its offset from the part fixed by the
        /// ends.
        /// </summary>
        private Point[] GenerateBezier(int first, int last, List<double> u, Vector tHat1, Vector tHat2)
        {
            const double epsilon = Double.Epsilon;
            Point[] a = new Point[2];
            Vector x = new Vector();
            for (int i = 0, cnt = last - first + 1; i < cnt; i++)
            {
                var t = u[i];
                var oneMinusT = 1 - t;
                double b0 = oneMinusT * oneMinusT * oneMinusT,
                    b1 = 3 * t * oneMinusT * oneMinusT,
                    b2 = 3 * t * t * oneMinusT,
                    b3 = t * t * t;

                Vector amp = tHat1 * b1 / tHat1.Length,
                    a3 = tHat2 * b2 / tHat2.Length;

                var tmp = _points[first + i] - (Vector)_points[first] * (b0 + b1) - (Vector)_points[last] * (b2 + b3);
                a[0] += new Vector(Vector_DotProduct(amp, amp), Vector_DotProduct(amp, a3));
                a[1] += new Vector(Vector_DotProduct(amp, a3), Vector_DotProduct(a3, a3));

                x += new Vector(Vector_DotProduct(amp, (Vector)tmp), Vector_DotProduct(a3, (Vector)tmp));
            }

            var Disc = a[0].X * a[1].Y - a[1].X * a[0].Y;

            double alpha1, alpha2;
            // A nonzero determinant is solved by Cramer's rule. Otherwise each row is summed, and
            // one shared length comes from the first row that is not zero.
            if (Math.Abs(Disc) > epsilon)
            {
                double discY = a[0].X * x.Y - a[1].X * x.X;

                alpha1 = (x.X * a[1].Y - x.Y * a[0].Y) / Disc;
                alpha2 = discY / Disc;
            }
            else
            {
                var c0 = a[0].X + a[0].Y;
                var c1 = a[1].X + a[1].Y;

                double newAlpha = Math.Abs(c0) > epsilon ? x.X / c0 : Math.Abs(c1) > epsilon ? x.Y / c1 : 0;

                alpha1 = newAlpha;
                alpha2 = newAlpha;
            }

            //Check Alpha Values
            var dist = (_points[last] - _points[first]).Length;
            var fltEpsilon = epsilon * dist;
            Vector? vector0 = null, vector3 = null;

            // A handle length that is essentially zero or negative falls back to a third of the
            // chord for both handles. So do handles whose projections on the chord add up past the
            // chord's length.
            if (alpha1 < fltEpsilon || alpha2 < fltEpsilon)
            {
                alpha1 = alpha2 = dist / 3.0;
            }
            else
            {
                Vector deltaVector = _points[last] - _points[first];
                vector0 = (tHat1 * alpha1 / tHat1.Length);
                vector3 = (tHat2 * alpha2 / tHat2.Length);

                if (Vector_DotProduct(vector0.Value, deltaVector) - Vector_DotProduct(vector3.Value, deltaVector) > dist * dist)
                {
                    alpha1 = alpha2 = dist / 3.0;
                    vector3 = vector0 = null;
                }
            }

            // Handles not set above are built from the fallback lengths. The result is the four
            // control points of the cubic.
            if (!vector0.HasValue)
            {
                vector0 = (tHat1 * alpha1 / tHat1.Length);
            }

            if (!vector3.HasValue)
            {
                vector3 = (tHat2 * alpha2 / tHat2.Length);
            }


            //First and last control points of new Curve
            return new[] { _points[first], _points[first] + vector0.Value, _points[last] + vector3.Value, _points[last] };
        }
    }
}
