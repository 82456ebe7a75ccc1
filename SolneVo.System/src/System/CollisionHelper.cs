using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
namespace System
{
	/// <summary>
	/// Helper class for collision calculations.
	/// </summary>
	public static class CollisionHelper
	{
		/// <summary>
		/// Finds longest defined vector that is fully under the path pg
		/// </summary>
		public static Point? IntersectsWithVector(PathGeometry pg, Vector vector)
		{
			// Distances are squared from the vector's tail at the origin. Starting at 0 with a
			// strict comparison means a hit exactly at the origin is never returned, and ties keep
			// the first hit.
			double maxDistance = 0.0f;
			Point? maxPoint = null;
			Segment sv = new Segment(new Point(0, 0), new Point(vector.X, vector.Y));
			foreach (PathFigure figure in pg.Figures)
			{
				Point current = figure.StartPoint;
				foreach (PathSegment pathSegment in figure.Segments)
				{
					if (pathSegment is PolyLineSegment)
					{
						PolyLineSegment poly = (PolyLineSegment)pathSegment;
						for (int i = 0; i < poly.Points.Count; i++)
						{
							Segment line = new Segment(current, poly.Points[i]);
							Point? intersection = sv.IntersectWithSegment(line);
							if (intersection != null)
							{
								double currentDistance = intersection.Value.X * intersection.Value.X + intersection.Value.Y * intersection.Value.Y;
								if (currentDistance > maxDistance)
								{
									maxDistance = currentDistance;
									maxPoint = intersection;
								}
							}
							current = poly.Points[i];
						}
					}
					else if (pathSegment is LineSegment)
					{
						LineSegment l = (LineSegment)pathSegment;
						Segment line = new Segment(current, l.Point);
						Point? intersection = sv.IntersectWithSegment(line);
						if (intersection != null)
						{
							double currentDistance = intersection.Value.X * intersection.Value.X + intersection.Value.Y * intersection.Value.Y;
							if (currentDistance > maxDistance)
							{
								maxDistance = currentDistance;
								maxPoint = intersection;
							}
						}
						current = l.Point;
					}
					else
					{
						// Curved segments must be flattened before calling.
						throw new NotSupportedException();
					}
				}
			}

			return maxPoint;
		}

		/// <summary>
		/// Finds the intersection of the ray with the polyline that is closest to the ray origin
		/// </summary>
		public static Point? RayPolylineIntersect(Point origin, Vector dir, Point[] pts)
		{
			Segment rs = new Segment(origin, origin + dir);
			double minDist = double.MaxValue;
			Point? minPoint = null;
			// Fewer than two points give no edges and null; ties keep the first hit.
			for (int i = 1; i < pts.Length; i++)
			{
				Segment s = new Segment(pts[i - 1], pts[i]);
				Point? intersection = rs.IntersectWithSegment(s);
				if (intersection != null)
				{
					double dist = origin.DistanceSquared(intersection.Value);
					if (dist < minDist)
					{
						minDist = dist;
						minPoint = new Point(intersection.Value.X, intersection.Value.Y);
					}
				}
			}
			return minPoint;
		}

		/// <summary>
		/// Checks whether two points a and b are on the same side of the segment c-d
		/// </summary>
		private static bool IsPointOnSameSideAsSegment(Point a, Point b, Point c, Point d)
		{
			Vector cd = d - c;
			double ca_cross = Vector.CrossProduct(cd, a - c);
			double cb_cross = Vector.CrossProduct(cd, b - c);
			if (!(ca_cross * cb_cross >= 0))
				return false;

			return true;
		}

		/// <summary>
		/// Checks whether a point lies within a triangle
		/// </summary>
		public static bool PointInTriangle(Point point, Point a, Point b, Point c)
		{
			// Each test asks whether the point is on the same side of an edge as the opposite
			// vertex, so either winding works. A zero cross product counts as the same side, so
			// edge points are inside; if a, b and c are collinear, every point passes.
			return IsPointOnSameSideAsSegment(point, a, b, c) &&
				IsPointOnSameSideAsSegment(point, b, a, c) &&
				IsPointOnSameSideAsSegment(point, c, a, b);
		}

		/// <summary>
		/// Checks whether a point lies within a poly
		/// </summary>
		public static bool PointInPoly(Point point, Point a, Point b, Point c, Point d)
		{
			// Splits the quad along the diagonal a–c; corners must be in order around the outline,
			// and a–c must lie inside the quad, as it does for any convex one.
			return PointInTriangle(point, a, b, c) || PointInTriangle(point, a, c, d);
		}

		/// <summary>
		/// Calculates the fraction of the length (0.0 - 1.0) on the given line, starting from lineStart and ending at lineEnd,
		/// of the closest point from the given point.
		/// </summary>
		/// <returns>The closest point fraction, or <see cref="double.NaN"/>
		/// if the length of the line is zero.</returns>
		public static double ClosestPointFractionLengthOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			var lineDir = lineEnd - lineStart;
			var lengthSquared = lineDir.LengthSquared;
			// Not clamped: (15,3) on (0,0)-(10,0) gives 1.5, and points behind lineStart give
			// negatives.
			return lengthSquared.IsZero()
				? double.NaN
				: (point - lineStart).Dot(lineDir) / lengthSquared;
		}

		/// <summary>
		/// Calculates the closest point on the given line segment.
		/// </summary>
		public static Point ClosestPointOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			var factor = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
			// NaN fails both comparisons, so it is tested explicitly; a zero-length segment yields
			// lineStart.
			return factor <= 0.0 || double.IsNaN(factor)
				? lineStart
				: (factor >= 1.0 ? lineEnd : lineStart.Lerp(lineEnd, factor));
		}

		/// <summary>
		/// Calculates the closest point on the given line (not a line-segment, so it's not clamped).
		/// </summary>
		public static Point ClosestPointOnLine(Point point, Point lineStart, Point lineEnd)
		{
			var factor = ClosestPointFractionLengthOnLineSegment(point, lineStart, lineEnd);
			return double.IsNaN(factor)
				? lineStart
				: lineStart.Lerp(lineEnd, factor);
		}

		/// <summary>
		/// Calculates the distance between the given point and the closest point on the given line segment.
		/// </summary>
		public static double ClosestPointDistanceOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			return point.Distance(ClosestPointOnLineSegment(point, lineStart, lineEnd));
		}

		/// <summary>
		/// Calculates the squared distance between the given point and the closest point on the given line segment.
		/// </summary>
		public static double ClosestPointDistanceSquaredOnLineSegment(Point point, Point lineStart, Point lineEnd)
		{
			return point.DistanceSquared(ClosestPointOnLineSegment(point, lineStart, lineEnd));
		}

		/// <summary>
		/// Calculates the closest point on the given line segment.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <param name="a">The first segment point.</param>
		/// <param name="b">The second segment point.</param>
		/// <param name="toleranceSquared">The squared distance tolerance.</param>
		/// <param name="resultParameter">The closest parameter (0 = <paramref name="a"/>, 1 = <paramref name="b"/>).</param>
		/// <param name="resultPoint">The closest point.</param>
		/// <param name="resultDistanceSquared">The squared distance to the given point.</param>
		/// <returns>True if within the tolerance.</returns>
		public static bool GetClosestPointOnLineSegment(Point point, Point a, Point b, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
		{
			return GetClosestPointOnTransformedLineSegment(point, a, b, Matrix.Identity, toleranceSquared, out resultParameter, out resultPoint, out resultDistanceSquared);
		}

		/// <summary>
		/// Calculates the closest point on the given, transformed, line segment.
		/// </summary>
		/// <param name="point">The point.</param>
		/// <param name="a">The first segment point.</param>
		/// <param name="b">The second segment point.</param>
		/// <param name="matrix">The transformation applied to both segment points.</param>
		/// <param name="toleranceSquared">The squared distance tolerance.</param>
		/// <param name="resultParameter">The closest parameter (0 = <paramref name="a"/>, 1 = <paramref name="b"/>).</param>
		/// <param name="resultPoint">The closest point.</param>
		/// <param name="resultDistanceSquared">The squared distance to the given point.</param>
		/// <returns>True if within the tolerance.</returns>
		public static bool GetClosestPointOnTransformedLineSegment(Point point, Point a, Point b, Matrix matrix, double toleranceSquared, out double resultParameter, out Point resultPoint, out double resultDistanceSquared)
		{
			// point is in transformed space while a and b are not. Transforming the vector b − a
			// applies only the matrix's linear part; a also takes the translation. The parameter
			// found there is reused to lerp the untransformed a and b, which holds because an
			// affine map keeps ratios along a line.
			var segment = matrix.Transform(b - a);
			var diff = point - matrix.Transform(a);

			var segmentLengthSquared = segment.LengthSquared;

			// A near-zero transformed length gives parameter 0, so the result is a.
			resultParameter = segmentLengthSquared < Tolerances.SquaredDistanceTolerance
				? 0
				: segment.Dot(diff) / segmentLengthSquared;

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
				resultPoint = a.Lerp(b, resultParameter);
			}

			// resultPoint is untransformed, so it is transformed again before measuring.
			var vector = matrix.Transform(resultPoint) - point;
			resultDistanceSquared = vector.LengthSquared;

			// Inclusive: exactly at the tolerance counts as a hit.
			return resultDistanceSquared <= toleranceSquared;
		}

		public static List<Point> PathSegmentIntersect(PathGeometry path, bool flatten, Point start, Point end)
		{
			var intersections = new List<Point>();
			// Bounds rejection comes before any flattening; Rect(start, end) covers the segment in
			// either direction.
			if (!path.Bounds.IntersectsWith(new Rect(start, end)))
			{
				return intersections;
			}

			if (flatten)
			{
				path = path.GetFlattenedPathGeometry();
			}

			foreach (var figure in path.Figures)
			{
				var current = figure.StartPoint;
				// Only listed segments are tested; the closing edge of a closed figure back to
				// StartPoint is not.
				foreach (var pathSegment in figure.Segments)
				{
					if (pathSegment.GetType() == typeof(PolyLineSegment))
					{
						foreach (var pt in ((PolyLineSegment)pathSegment).Points)
						{
							var line = new Segment(current, pt);
							var ray = new Segment(start, end);

							var intersection = line.IntersectWithSegment(ray);
							if (intersection.HasValue)
							{
								intersections.Add(intersection.Value);
							}

							current = pt;
						}
					}
					else if (pathSegment.GetType() == typeof(LineSegment))
					{
						var l = (LineSegment)pathSegment;
						var line = new Segment(current, l.Point);
						var ray = new Segment(start, end);
						var intersection = line.IntersectWithSegment(ray);
						if (intersection.HasValue)
						{
							intersections.Add(intersection.Value);
						}
						current = l.Point;
					}
					else
					{
						throw new ArgumentException("The PathGeometry has to be flattened prior to calling this method!");
					}
				}
			}
			return intersections;
		}

		public static List<Point> PathPathIntersect(PathGeometry path1, bool flatten1, PathGeometry path2, bool flatten2)
		{
			var intersections = new List<Point>();
			if (!path1.Bounds.IntersectsWith(path2.Bounds))
			{
				return intersections;
			}

			if (flatten1)
			{
				path1 = path1.GetFlattenedPathGeometry();
			}

			if (flatten2)
			{
				path2 = path2.GetFlattenedPathGeometry();
			}

			foreach (var figure in path1.Figures)
			{
				var current = figure.StartPoint;
				foreach (var pathSegment in figure.Segments)
				{
					if (pathSegment.GetType() == typeof(PolyLineSegment))
					{
						foreach (var pt in ((PolyLineSegment)pathSegment).Points)
						{
							// path2 is already flattened, so false avoids flattening it again per
							// edge; each call still re-checks path2's bounds against that edge.
							intersections.AddRange(PathSegmentIntersect(path2, false, current, pt));
							current = pt;
						}
					}
					else if (pathSegment.GetType() == typeof(LineSegment))
					{
						var l = (LineSegment)pathSegment;

						intersections.AddRange(PathSegmentIntersect(path2, false, current, l.Point));
						current = l.Point;
					}
					else
					{
						throw new ArgumentException("The PathGeometry has to be flattened prior to calling this method!");
					}
				}
			}
			return intersections;
		}

		// Point Ellipse Distance

		// Distance from a point in the first quadrant to an axis-aligned ellipse with extents e[0] >= e[1]
		private static double PointEllipseDist(double[] e, double[] y, out double[] x)
		{
			// Expects y[0], y[1] ≥ 0 and e[0] ≥ e[1], which the caller sets up. The distance is
			// unsigned, also for points inside the ellipse.
			var closest = new double[2];
			double distance;

			if (y[1] > 0)
			{
				if (y[0] > 0)
				{
					var esq = new[] { e[0] * e[0], e[1] * e[1] };
					var ey = new[] { e[0] * y[0], e[1] * y[1] };
					// The closest point is (e0²y0/(t+e0²), e1²y1/(t+e1²)) for the root t of F(t) =
					// r0² + r1² − 1, which falls as t grows. At tInit r1 is 1, so F ≥ 0, and at
					// tMax F ≤ 0, so the root is bracketed for bisection.
					double tInit = -esq[1] + ey[1], tMax = -esq[1] + Math.Sqrt(ey[0] * ey[0] + ey[1] * ey[1]);
					double t = tInit;
					// Bisection ends after 2048 steps, when the midpoint can no longer differ from
					// an end in double precision, or when F is exactly zero.
					for (int i = 0; i < 1 << 11; ++i)
					{
						t = 0.5 * (tInit + tMax);
						if (t == tInit || t == tMax)
						{
							break;
						}
						var r = new[] { ey[0] / (t + esq[0]), ey[1] / (t + esq[1]) };
						var f = r[0] * r[0] + r[1] * r[1] - 1;
						if (f > 0)
						{
							tInit = t;
						}
						else if (f < 0)
						{
							tMax = t;
						}
						else
						{
							break;
						}
					}

					closest[0] = esq[0] * y[0] / (t + esq[0]);
					closest[1] = esq[1] * y[1] / (t + esq[1]);
					var d = new[] { closest[0] - y[0], closest[1] - y[1] };
					distance = Math.Sqrt(d[0] * d[0] + d[1] * d[1]);
				}
				else
				{
					// y0 is 0 here because the caller reflects negatives away; with e0 ≥ e1 the
					// top vertex is nearest.
					closest[0] = 0;
					closest[1] = e[1];
					distance = Math.Abs(y[1] - e[1]);
				}
			}
			else
			{
				// On the major axis, a point close enough to the centre has its nearest outline
				// point off the axis; otherwise the vertex (e0, 0) is nearest. Example: e = (5,
				// 3), y = (2, 0) gives numer 16, denom 10, closest (3.125, 2.342) and distance
				// about 2.598, less than the 3 to the vertex. With equal extents numer is 0, so
				// the vertex branch is taken.
				double numer = e[0] * e[0] - e[1] * e[1];
				double denom = e[0] * y[0];
				if (denom < numer)
				{
					double xde = denom / numer;
					double xdeSqr = xde * xde;
					closest[0] = e[0] * xde;
					// Abs keeps a tiny negative from rounding out of Sqrt.
					closest[1] = e[1] * Math.Sqrt(Math.Abs(1 - xdeSqr));
					double dx = closest[0] - y[0];
					distance = Math.Sqrt(dx * dx + closest[1] * closest[1]);
				}
				else
				{
					closest[0] = e[0];
					closest[1] = 0;
					distance = Math.Abs(y[0] - e[0]);
				}
			}
			x = new[] { closest[0], closest[1] };
			return distance;
		}

		// Reflects and permutes the point into the first quadrant with the larger extent first
		private static double DistancePointEllipse(double[] e, double[] y, out double[] x)
		{
			// Mirroring the point across an axis, or swapping the axes of both point and extents,
			// leaves the distance unchanged, so the problem is reduced to the first quadrant with
			// the larger extent first.
			var flip = new bool[2];
			for (int i = 0; i < 2; ++i)
			{
				flip[i] = y[i] < 0;
			}

			var permute = new int[2];
			if (e[0] < e[1])
			{
				permute[0] = 1;
				permute[1] = 0;
			}
			else
			{
				permute[0] = 0;
				permute[1] = 1;
			}

			var invPermute = new int[2];
			for (int i = 0; i < 2; ++i)
			{
				invPermute[permute[i]] = i;
			}

			var locE = new double[2];
			var locY = new double[2];
			for (int i = 0; i < 2; ++i)
			{
				int p = permute[i];
				locE[i] = e[p];
				locY[i] = y[p];
				if (flip[p])
				{
					locY[i] = -locY[i];
				}
			}

			double[] locX;
			double distance = PointEllipseDist(locE, locY, out locX);
			for (int i = 0; i < 2; ++i)
			{
				int p = invPermute[i];
				if (flip[i])
				{
					locX[p] = -locX[p];
				}
			}
			x = new[] { locX[0], locX[1] };

			return distance;
		}

		public static double DistancePointEllipse(Point point, Point center, double radiusX, double radiusY, double angle=0.0f)
		{
			var nextPoint = new Point();
			return DistancePointEllipse(point, center, radiusX, radiusY, angle, out nextPoint);
		}

		private static double DistancePointEllipse(Point point, Point center, double radiusX, double radiusY, double angle, out Point nextPoint)
		{
			// Translate to the centre, then rotate by the negated angle so the ellipse becomes
			// axis-aligned at the origin.
			Point prime = new Point(point.X - center.X, point.Y - center.Y);
			angle = -angle;
			angle = angle.ToRadians();
			double cosAng = Math.Cos(angle);
			double sinAng = Math.Sin(angle);
			double x = prime.X * cosAng + prime.Y * -sinAng;
			double y = prime.X * sinAng + prime.Y * cosAng;

			double[] res;
			double result = DistancePointEllipse(new[] { radiusX, radiusY }, new[] { x, y }, out res);
			nextPoint = new Point(res[0], res[1]);
			return result;
		}

		// Rectangle Line Intersect

		// Compute the bit code for a point (x, y) using the clip rectangle
		// bounded diagonally by (rectangle.X, rectangle.Y), and (rectangle.Right, rectangle.Bottom)
		//ASSUMED THAT rectangle.Y < rectangle.Bottom
		private static int ComputeOutCode(Rect rectangle, Point p)
		{
			// The comparisons are strict, so a point on an edge gets no bit and counts as inside.
			int code = 0;

			if (p.X < rectangle.X)           // to the left of clip window
				code |= 0b0001;				// (1)
			else if (p.X > rectangle.Right)      // to the right of clip window
				code |= 0b0010;				// (2)
			if (p.Y < rectangle.Y)			// below the clip window
				code |= 0b0100;				// (4)
			else if (p.Y > rectangle.Bottom)       // above the clip window
				code |= 0b1000;				// (8)
			return code;
		}

		// Cohen–Sutherland clipping algorithm
		public static bool RectLineIntersect(this Rect rectangle, ref Point p1, ref Point p2)
		{
			// compute outcodes for P1, P2, and whatever point lies outside the clip rectangle
			int outcode1 = ComputeOutCode(rectangle, p1);
			int outcode2 = ComputeOutCode(rectangle, p2);
			// p1 and p2 are updated by ref; when false is returned they may already have been
			// moved part way.
			bool intersects = false;

			while (true)
			{
				if ((outcode1 | outcode2) == 0b0000)
				{
					intersects = true;
					break;
				}
				if ((outcode1 & outcode2) != 0b0000)
				{
					break;
				}

				Point p = default;

				// Each pass moves one outside end onto the edge named by one of its bits, so the
				// loop ends after a few passes. The divisions are never by zero: ends sharing that
				// coordinate while beyond that edge both carry the bit and were rejected above.
				// Example: rect (0,0,10,10), p1 (−5,5), p2 (5,5): p1 moves to (0,5), both codes
				// become 0 and true is returned.
				int outcodeOut = outcode1 != 0 ? outcode1 : outcode2;
				if ((outcodeOut & 0b1000) != 0)
				{
					p.X = p1.X + (p2.X - p1.X) * (rectangle.Bottom - p1.Y) / (p2.Y - p1.Y);
					p.Y = rectangle.Bottom;
				}
				else if ((outcodeOut & 0b0100) != 0)
				{
					p.X = p1.X + (p2.X - p1.X) * (rectangle.Y - p1.Y) / (p2.Y - p1.Y);
					p.Y = rectangle.Y;
				}
				else if ((outcodeOut & 0b0010) != 0)
				{
					p.Y = p1.Y + (p2.Y - p1.Y) * (rectangle.Right - p1.X) / (p2.X - p1.X);
					p.X = rectangle.Right;
				}
				else if ((outcodeOut & 0b0001) != 0)
				{
					p.Y = p1.Y + (p2.Y - p1.Y) * (rectangle.X - p1.X) / (p2.X - p1.X);
					p.X = rectangle.X;
				}

				if (outcodeOut == outcode1)
				{
					p1 = p;
					outcode1 = ComputeOutCode(rectangle, p1);
				}
				else
				{
					p2 = p;
					outcode2 = ComputeOutCode(rectangle, p2);
				}
			}

			return intersects;
		}

		// Line Line Intersect

		// Returns true if the lines intersect, otherwise false.
		// The intersection point is returned in 'intersection' if the lines intersect.
		public static bool LineLineIntersect(Point start1, Point end1, Point start2, Point end2, out Point intersection)
		{
			// The points define infinite lines, so the result may lie outside both segments. Each
			// line is A·x + C·y = constant, solved by Cramer's rule. Example: (0,0)-(2,2) with
			// (0,2)-(2,0) gives det −8 and the point (1,1).
			double A1 = end1.Y - start1.Y;
			double B1 = end2.Y - start2.Y;
			double C1 = start1.X - end1.X;
			double C2 = start2.X - end2.X;
			double det = A1 * C2 - B1 * C1;
			// det is zero for parallel or coincident lines and when either pair of points
			// coincides; the test is exact, so nearly parallel lines give far-off points.
			if (det == 0)
			{
				intersection = new Point();
				return false;
			}
			double A2 = start1.X * A1 + C1 * start1.Y;
			double B2 = start2.X * B1 + C2 * start2.Y;

			intersection = new Point((C2 * A2 - C1 * B2) / det, (A1 * B2 - A2 * B1) / det);
			return true;
		}

		public static Point? LineLineIntersect(Point start1, Point end1, Point start2, Point end2)
		{
			double A1 = end1.Y - start1.Y;
			double B1 = end2.Y - start2.Y;
			double C1 = start1.X - end1.X;
			double C2 = start2.X - end2.X;
			double det = A1 * C2 - B1 * C1;

			Point? intersection = null;
			if (det != 0)
			{
				double A2 = start1.X * A1 + C1 * start1.Y;
				double B2 = start2.X * B1 + C2 * start2.Y;

				intersection = new Point((C2 * A2 - C1 * B2) / det, (A1 * B2 - A2 * B1) / det);
			}

			return intersection;
		}
	}
}
