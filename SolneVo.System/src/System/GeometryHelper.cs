/*
 * Builds WPF polyline geometries from point lists and reads them back out as point lists. It also
 * grows, shrinks or outlines geometries, and converts path strings to and from geometry. The rest
 * is point and segment math: interpolation, closest point on a segment (optionally through a
 * matrix), turning a Catmull-Rom spline into Bezier segments, and polyline simplification. The
 * figure builders write through a StreamGeometry context that commits the figures when it is
 * disposed, so each geometry is only complete once its using block ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace System
{
	public static class GeometryHelper
	{
		/// <summary>
		/// One figure: it starts at startPoint and draws a straight, stroked, non-smooth-joined
		/// segment to each point in turn, and isClosed adds the edge back to startPoint.
		/// </summary>
		public static Geometry CreateGeometry(Point startPoint, IList<Point> points, bool isFilled, bool isClosed)
		{
			var g = new StreamGeometry();
			using (var sgc = g.Open())
				{
					sgc.BeginFigure(startPoint, isFilled, isClosed);
					sgc.PolyLineTo(points, true, false);
				}
			return g;
		}

		public static Geometry CreateGeometry(IList<Point> startPoints, IList<IList<Point>> pointSets, bool isFilled, bool isClosed)
		{
			var g = new StreamGeometry();
			using (var sgc = g.Open())
            {
                // Figures are paired by index, and the loop count comes from startPoints, so
                // pointSets needs at least that many entries or the indexing throws.
                for(var i = 0; i < startPoints.Count; ++i)
                {
					sgc.BeginFigure(startPoints[i], isFilled, isClosed);
					sgc.PolyLineTo(pointSets[i], true, false);
				}
            }
			return g;
		}
		/// <summary>
		/// The first point starts the figure and the rest follow it; an empty list throws at
		/// points[0].
		/// </summary>
		public static Geometry CreateGeometry(IList<Point> points, bool isFilled, bool isClosed) => CreateGeometry(points[0], points.Skip(1).ToList(), isFilled, isClosed);

		public static Geometry CreateGeometry(IList<IList<Point>> pointSets, bool isFilled, bool isClosed)
		{
			var g = new StreamGeometry();
			using (var sgc = g.Open())
				for(var i = 0; i < pointSets.Count; i++)
				{
					// Each inner list supplies its own start point, so an empty inner list throws
					// here.
					sgc.BeginFigure(pointSets[i][0], isFilled, isClosed);
					sgc.PolyLineTo(pointSets[i].Skip(1).ToList(), true, false);
				}
			return g;
		}

		public static List<List<Point>> GetPoints(Geometry g)
		{
			// Flattening turns arcs and Beziers into polylines, so afterwards only PolyLineSegment
			// and LineSegment are expected; any other segment type throws NotImplementedException.
			var graph = g as PathGeometry ?? g.GetFlattenedPathGeometry();
			if (graph.MayHaveCurves())
			{
				graph = graph.GetFlattenedPathGeometry();
			}

			var pointSets = new List<List<Point>>(graph.Figures.Count);
			foreach (var figure in graph.Figures)
			{
				var points = new List<Point>();
				// Each figure becomes one list that starts with its StartPoint; the figure's
				// IsClosed flag is not kept, and no closing point is appended.
				points.Add(figure.StartPoint);
				foreach (var segment in figure.Segments)
				{
					if (segment is PolyLineSegment pls)
					{
						points.AddRange(pls.Points);
					}
					else if (segment is LineSegment ls)
					{
						points.Add(ls.Point);
					}
					else
					{
						throw new NotImplementedException("GeometryHelper.GetPoints()");
					}
				}
				pointSets.Add(points);
			}
			return pointSets;
		}

		public static Geometry GetOutline(this Geometry g, double thickness)
		{
			// A pen of width 2·|thickness| widens the shape by |thickness| on each side of its
			// edge; the sign of thickness does not matter here.
			var pen = new Pen(Brushes.Black, Math.Abs(thickness * 2));
			return g.GetWidenedPathGeometry(pen).GetOutlinedPathGeometry();
		}

		public static Geometry Inflate(this Geometry g, double thickness)
		{
			var pen = new Pen(Brushes.Black, Math.Abs(thickness * 2));
			var outline = g.GetWidenedPathGeometry(pen);
			// A positive thickness unions the band, so the shape grows. Otherwise the band is
			// excluded, so the shape shrinks by |thickness|. For example, -2 gives a pen of width
			// 4 and removes the inner 2 units.
			if (thickness > 0)
				return Geometry.Combine(g, outline, GeometryCombineMode.Union, null);
			return Geometry.Combine(g, outline, GeometryCombineMode.Exclude, null);
		}

		public static PathGeometry ToGeometry(this string abbreviatedGeometry)
		{
			// Null or empty text gives null rather than an empty geometry; parsing uses the
			// invariant culture, so decimals must use '.'.
			if (string.IsNullOrEmpty(abbreviatedGeometry)) return null;
			var g = new PathGeometry();
			g.Figures = (PathFigureCollection)new PathFigureCollectionConverter().ConvertFromInvariantString(abbreviatedGeometry);
			return g;
		}

		public static string ToAbbreviatedGeometry(this Geometry geometry)
		{
			if (geometry is StreamGeometry)
				return XamlWriter.Save(geometry).Replace("<StreamGeometry xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">", "").Replace("</StreamGeometry>", "");
			var converter = new PathFigureCollectionConverter();
			var g = geometry as PathGeometry ?? geometry.GetFlattenedPathGeometry();

			return converter.ConvertToInvariantString(g.Figures);
		}

		public static Point Midpoint(Point lhs, Point rhs) => new Point((lhs.X + rhs.X) / 2, (lhs.Y + rhs.Y) / 2);

		/// <summary>
		/// s = 0 gives x and s = 1 gives y; values outside [0,1] extrapolate, e.g. Lerp(2, 6, 0.25)
		/// = 3.
		/// </summary>
		public static double Lerp(double x, double y, double s) => x + s * (y - x);

		public static Point Lerp(Point pointA, Point pointB, double alpha) => new Point(Lerp(pointA.X, pointB.X, alpha), Lerp(pointA.Y, pointB.Y, alpha));

		public static Vector Lerp(Vector vectorA, Vector vectorB, double alpha) => new Vector(Lerp(vectorA.X, vectorB.X, alpha), Lerp(vectorA.Y, vectorB.Y, alpha));

		public static double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			// To simplify the math, we'll map to line's local-coordinate space
			var lvec = lineEnd - lineStart;
			var lvecLengthSquared = lvec.LengthSquared;

			// The additional check for close to zero handles two cases:
			// 1. It protects us from a divide by zero
			// 2. It protects us from unstable values being created by dividing by small numbers
			if (!DoubleExtensions.IsZero(lvecLengthSquared))
			{
				var pointLocal = point - lineStart;
				var t = pointLocal.Dot(lvec);
				// The parameter is not clamped: for (0,0)–(4,0) and point (1,3), the dot product
				// is 4 and the squared length is 16, giving 0.25; a point past the end gives more
				// than 1.
				return t / lvecLengthSquared;  // scale to [0,1] range
			}

			// NaN marks a segment too short to project onto; callers check for it.
			return double.NaN;
		}

		public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			// handle zero-length lines
			var t = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
			// NaN and t ≤ 0 both return lineStart, so a zero-length segment resolves to its start
			// point.
			if (double.IsNaN(t) || t <= 0) return lineStart;
			if (t >= 1) return lineEnd;
			return Lerp(lineStart, lineEnd, t);
		}

		public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			return PointExtensions.Distance(point, ClosestPointOnLineSegment(point, lineStart, lineEnd));
		}

		public static double ClosestPointDistanceSquaredOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			return PointExtensions.DistanceSquared(point, ClosestPointOnLineSegment(point, lineStart, lineEnd));
		}

		// Shoutout to http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
		public static bool GetClosestPointOnLineSegment(Point point, Point a, Point b, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
		{
			return GetClosestPointOnTransformedLineSegment(point, a, b, Matrix.Identity, toleranceSquared, out resultParameter, out resultPoint, out resultDistanceSquared);
		}

		// Shoutout to http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
		//
		// This allows you to test a convex quad by staying in its local space and transforming the test pt into that space.
		//		T * ax + t * (bx-ax) == x and
		//			T * ay + t * (by-ay) == y.
		// Then, we just calculate the closest point and the the transitive property works out so that we can perform all our calculations local
		//	space and then transform the result into world space and see how far away it is in world space.
		public static bool GetClosestPointOnTransformedLineSegment(Point point, Point a, Point b, Matrix matrix, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
		{
			// a and b are in local space while point is in the matrix's output space. Transforming
			// the vector ignores the matrix offset, and transforming the point a includes it.
			var localVector = matrix.Transform(b - a);
			var pointLocal = point - matrix.Transform(a);
			var localLengthSquared = localVector.LengthSquared;

			// Below the squared tolerance the segment counts as a point, and the parameter 0
			// avoids dividing by a tiny length.
			resultParameter = (localLengthSquared < Tolerances.SquaredDistanceTolerance ? 0 : pointLocal.Dot(localVector) / localLengthSquared);

			if (resultParameter <= 0)
			{
				resultParameter = 0;
				resultPoint = a;
			}
			else if (resultParameter >= 1)
			{
				resultParameter = 1;
				resultPoint = b;
			}
			else
			{
				// resultPoint stays in the untransformed space of a and b; only the distance is
				// measured after transforming.
				resultPoint = PointExtensions.Lerp(a, b, resultParameter);
			}

			var worldSpaceResultVector = matrix.Transform(resultPoint) - point;
			resultDistanceSquared = worldSpaceResultVector.LengthSquared;
			// The out values are set on every path; the return value only says whether the
			// distance is within toleranceSquared.
			return (resultDistanceSquared <= toleranceSquared);
		}

		public static PathGeometry GetPathGeometryFromCatmullRomSpline(IList<Point> points, double k, bool isClosed)
		{
			var retval = new PathGeometry();
			var figure = new PathFigure();
			retval.Figures.Add(figure);
			// Each span becomes one cubic Bezier: two control points at the neighbours' difference
			// scaled by k, then the end point. Four points give three spans.
			if(points.Count > 2)
			{
				var lastPoint = points[points.Count - 1];
				if (isClosed)
				{
					// For a closed curve the last entry is overwritten with the first and restored
					// afterwards, so the list must be writable. The tangents at the join then use
					// points[last] and points[1].
					points[points.Count - 1] = points[0];
				}
				var segment = new PolyBezierSegment();
				figure.Segments.Add(segment);

				figure.StartPoint = points[0];

				var last = points.Count - 2;
				segment.Points.Add(points[0] + ((points[1] - points[isClosed ? last : 0]) * k));
				segment.Points.Add(points[1] - ((points[2] - points[0]) * k));
				segment.Points.Add(points[1]);
				for (var i = 1; i < last; ++i)
				{
					segment.Points.Add(points[i] + ((points[i + 1] - points[i - 1]) * k));
					segment.Points.Add(points[i + 1] + ((points[i] - points[i + 2]) * k));
					segment.Points.Add(points[i + 1]);
				}
				segment.Points.Add(points[last] + ((points[last + 1] - points[last - 1]) * k));
				segment.Points.Add(points[last + 1] - ((points[isClosed ? 1 : last + 1] - points[last]) * k));
				segment.Points.Add(points[last + 1]);
				if (isClosed)
				{
					points[points.Count - 1] = lastPoint;
				}
			}
			else if(points.Count > 0)
            {
				figure.StartPoint = points[0];
				if(points.Count == 2)
                {
					figure.Segments.Add(new LineSegment() { Point = points[1] });
                }
            }
			return retval;
		}
		// from : http://www.codeproject.com/Articles/19103/Simplification-of-a-Polyline-in-C
		public static PointCollection Simplify(PointCollection points, double tolerance, int lookAhead) 
		{
			
			try
			{
				var tol2 = tolerance* tolerance;
				if (lookAhead <= 1)
					return points;

				var res = new PointCollection();

				var n = points.Count;

				if (lookAhead > n - 1) lookAhead = n - 1;
				res.Add(points[0]);
				for (var i = 0; i < n; i++)
				{
					// Near the end, lookAhead shrinks so that i + lookAhead never passes the last
					// index.
					if (i + lookAhead > n - 1) lookAhead = n - i - 1;

					var step = GetBestLookAhead(points, i, lookAhead, tol2);

					if (step > 0)
					{
						res.Add(points[i + step]);
						// Subtracting one offsets the loop's increment, so the next pass starts at
						// the point just kept.
						i += step - 1;
					}
				}

				return res;
			}
			catch (Exception)
			{
				return null; 
			}
		}
		// from : http://www.codeproject.com/Articles/19103/Simplification-of-a-Polyline-in-C
		//if the maximum deviation is less than the TOLERANCE, then all the nodes between Pi and P((i+lookAhead) mod n) are removed.
		// As i goes around the contour, the algorithm will naturally hit the peaks and valleys because of the sheer nature of the problem.
		private static int GetBestLookAhead(PointCollection pts, int i, int lookAhead, double tol2)
		{
			var j = i + lookAhead;

			var v = pts[j] - pts[i];
			var vx2 = v.X * v.X + v.Y * v.Y;
			double t;

			for (var k = i + 1; k < j; k++)
			{
				//this is the maximum deviation between node Pi and Pi+lookAhead.
				var u = pts[k] - pts[i];

				// t projects the point onto the chord, and d is the foot of that projection on the
				// line through the chord.
				t = (u.X * v.X + u.Y * v.Y) / vx2;

				var d = pts[i] + t * v;

				if (PointExtensions.DistanceSquared(pts[k], d) >= tol2)
				{
					lookAhead -= 1;
					
					if (lookAhead <= 0) return 0;

					return GetBestLookAhead(pts, i, lookAhead, tol2);
				}
			}
			return lookAhead;
		}
	}
}
