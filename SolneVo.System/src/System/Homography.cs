/*
 * Extension and static helpers for homogeneous 2D geometry, used to calibrate a camera from
 * vanishing points. Points are Vector3D values (X, Y, Z), finite when Z is nonzero; Z = 0 marks a
 * direction, or point at infinity. Most methods divide by Z to get image coordinates and pass raw
 * X, Y through for directions. GetPrincipalPoint takes the orthocenter of three vanishing points,
 * FocalLength derives f from two vanishing points measured from that principal point, and
 * FindThirdVanishingPoint uses both to rebuild the third vanishing point.
 */
using System.Windows;
using System.Windows.Media.Media3D;
namespace System
{
	public static class Homography
	{
		public static double DistancePointLine(this Vector3D point, Vector3D line)
		{
			// Plugs the point into the line equation and divides by the line normal's length and
			// the point's Z, giving the Euclidean distance for any scaling of either vector.
			return Math.Abs(Vector3D.DotProduct(point, line) / (point.Z * Math.Sqrt(line.X * line.X + line.Y * line.Y)));
		}

		public static double DistancePointPoint(this Vector3D point1, Vector3D point2)
		{
			if (!(point1.IsFinite() && point2.IsFinite()))
			{
				return double.PositiveInfinity;
			}
			return PointExtensions.Distance(point1.ToPoint(), point2.ToPoint());
		}

		public static Vector3D RelativeTo(this Vector3D p, Vector3D origin)
		{
			// An infinite p is returned unchanged, because a direction has no position to offset.
			if (p.Z != 0.0)
			{
				return new Vector3D(p.X / p.Z - origin.X / origin.Z, p.Y / p.Z - origin.Y / origin.Z, 1.0);
			}
			return p;
		}
		/// <summary>
		/// 将vector转换为点坐标, 在场景面上的点
		/// </summary>
		public static Point ToPoint(this Vector3D v)
		{
			if (v.Z != 0.0)
			{
				return new Point(v.X / v.Z, v.Y / v.Z);
			}
			// Z = 0 yields the direction components as they are, not a position.
			return new Point(v.X, v.Y);
		}

		public static Vector ToVector(this Vector3D v)
		{
			if (v.Z != 0.0)
			{
				return new Vector(v.X / v.Z, v.Y / v.Z);
			}
			return new Vector(v.X, v.Y);
		}

		public static Vector ToVector(this Vector3D v, Point principalPoint)
		{
			if (v.Z != 0.0)
			{
				return new Vector(v.X / v.Z - principalPoint.X, v.Y / v.Z - principalPoint.Y);
			}
			return new Vector(v.X, v.Y);
		}

		public static Vector ToVector(this Vector3D v, Vector3D principalPoint)
		{
			if (v.Z != 0.0)
			{
				return new Vector(v.X / v.Z - principalPoint.X / principalPoint.Z, v.Y / v.Z - principalPoint.Y / principalPoint.Z);
			}
			return new Vector(v.X, v.Y);
		}

		/// <summary>
		/// A point at infinity becomes a far finite point along its direction, e.g. (3, 4, 0) gives
		/// (0.6, 0.8) * 1e6 = (600000, 800000).
		/// </summary>
		public static Vector ToVectorInf(this Vector3D v, double infinity = 1000000.0)
		{
			if (v.Z != 0.0)
			{
				return new Vector(v.X / v.Z, v.Y / v.Z);
			}
			Vector vector = new Vector(v.X, v.Y);
			vector.Normalize();
			vector *= infinity;
			return vector;
		}

		public static Vector3D ToVector3D(this Point p)
		{
			return new Vector3D(p.X, p.Y, 1.0);
		}

		public static Vector3D ToVector3D(this Vector v)
		{
			return new Vector3D(v.X, v.Y, 0.0);
		}

		public static bool IsFinite(this Vector3D v)
		{
			return !(v.Z == 0.0);
		}

		/// <summary>
		/// False only for (0, 0, 0), the vector that GetPrincipalPoint and GetZenithVanishingPoint
		/// return when they find nothing.
		/// </summary>
		public static bool IsValid(this Vector3D v)
		{
			if (v.X == 0.0 && v.Y == 0.0)
			{
				return v.Z != 0.0;
			}
			return true;
		}

		public static double DotProduct(Vector vector1, Vector vector2)
		{
			return vector1.X * vector2.X + vector1.Y * vector2.Y;
		}

		public static Point ClosestPointOnLine(Point point, Point lineStart, Point lineEnd)
		{
			// -d is the projection of (point - lineStart) onto the segment direction, so -d /
			// lengthSquared is the segment parameter t; it then goes through
			// DoubleExtensions.Saturate.
			double d = DotProduct(lineStart - point, lineEnd - lineStart);
			double lengthSquared = (lineEnd - lineStart).LengthSquared;
			double t = DoubleExtensions.Saturate(-d / lengthSquared);
			return lineStart + t * (lineEnd - lineStart);
		}

		public static Point ClosestPointOnInfiniteLine(Point point, Point lineStart, Point lineEnd)
		{
			double lengthSquared = (lineEnd - lineStart).LengthSquared;
			// A degenerate line would divide by almost zero, so its start stands in for the
			// projection.
			if (lengthSquared < 1E-06)
			{
				return lineStart;
			}
			// Example: point (2, 3) on the line (0, 0)-(4, 0) gives d = 8 / 16 = 0.5, so the
			// result is (2, 0).
			double d = DotProduct(point - lineStart, lineEnd - lineStart) / lengthSquared;
			return lineStart + d * (lineEnd - lineStart);
		}

		public static bool SegmentIntersect(Point l1Start, Point l1End, Point l2Start, Point l2End, out Point intersect, float tolerance = 0.0001f)
		{
			// Solves l1Start + t1 * d1 = l2Start + t2 * d2 by 2D cross products, so t1 and t2
			// share the denominator cross(d2, d1).
			double t1 = Vector.CrossProduct(l2End - l2Start, l2Start - l1Start);
			double t2 = Vector.CrossProduct(l1End - l1Start, l2Start - l1Start);
			double denominator = Vector.CrossProduct(l2End - l2Start, l1End - l1Start);
			// Both numerators near zero means the lines are collinear; this counts as an
			// intersection at the midpoint of the second segment.
			if (DoubleExtensions.IsNearlyZero(t1) && DoubleExtensions.IsNearlyZero(t2))
			{
				intersect = PointExtensions.Midpoint(l2Start, l2End);
				return true;
			}
			if (DoubleExtensions.IsNearlyZero(denominator))
			{
				intersect = PointExtensions.Midpoint(l2Start, l2End);
				return false;
			}
			t1 /= denominator;
			t2 /= denominator;
			// Set before the range test, so a false result still returns where the infinite lines
			// cross.
			intersect = l1Start + t1 * (l1End - l1Start);
			if (t1 >= 0f - tolerance && t1 <= 1f + tolerance && t2 >= 0f - tolerance && t2 <= 1f + tolerance)
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// 获取主点/中点坐标
		/// </summary>
		/// <exception cref="T:System.ArgumentException"></exception>
		public static Vector3D GetPrincipalPoint(Vector3D v1, Vector3D v2, Vector3D v3)
		{
			if (!v1.IsFinite() || !v2.IsFinite() || !v3.IsFinite())
			{
				throw new ArgumentException("Vanishing points must be finite.");
			}
			var vp1 = v1.ToPoint();
			var vp2 = v2.ToPoint();
			var vp3 = v3.ToPoint();
			var altitudeFoot1 = ClosestPointOnInfiniteLine(vp1, vp2, vp3);
			var altitudeFoot2 = ClosestPointOnInfiniteLine(vp2, vp3, vp1);
			Point intersect;
			// Two altitudes of the triangle meet at its orthocenter. Tolerance 0 accepts it only
			// inside both altitude segments, which holds when the triangle has no obtuse angle;
			// otherwise the result is (0, 0, 0).
			if (SegmentIntersect(vp1, altitudeFoot1, vp2, altitudeFoot2,out intersect, 0f))
			{
				return new Vector3D(intersect.X, intersect.Y, 1.0);
			}
			return new Vector3D(0.0, 0.0, 0.0);
		}
		/// <summary>
		/// 天顶
		/// </summary>
		public static Vector3D GetZenithVanishingPoint(Vector3D pp, params Vector3D[] vlist)
		{
			var principalPoint = pp.ToPoint();
			var up = new Vector(0.0, -1.0);
			double bestAlignment = 0.0;
			var result = new Vector3D(0.0, 0.0, 0.0);
			for (int i = 0; i < vlist.Length; i++)
			{
				var candidate = vlist[i];
				if (candidate.IsFinite())
				{
					// With up = (0, -1) this is the absolute vertical offset from the principal
					// point, not an angle, so candidates farther away score higher.
					double alignment = Math.Abs(DotProduct(up, candidate.ToPoint() - principalPoint));
					// Strict comparison keeps the earliest candidate on ties. An empty list, or
					// one with no vertical component, returns (0, 0, 0).
					if (alignment > bestAlignment)
					{
						bestAlignment = alignment;
						result = candidate;
					}
				}
				else
				{
					// Directions are scored by their raw Y component, so their magnitude matters
					// too.
					double alignment = Math.Abs(DotProduct(up, candidate.ToVector()));
					if (alignment > bestAlignment)
					{
						bestAlignment = alignment;
						result = candidate;
					}
				}
			}
			return result;
		}
		/// <summary>
		/// 计算中点center
		/// </summary>
		public static Point PrincipalPoint(Point a, Point b, Point c)
		{
			var altitudeFootA = CollisionHelper.ClosestPointOnLine(a, b, c);
			var altitudeFootB = CollisionHelper.ClosestPointOnLine(b, c, a);
			var altitudeFootC = CollisionHelper.ClosestPointOnLine(c, a, b);
			var intersectionA = CollisionHelper.LineLineIntersect(a, altitudeFootA, b, altitudeFootB);
			var intersectionB = CollisionHelper.LineLineIntersect(b, altitudeFootB, c, altitudeFootC);
			var intersectionC = CollisionHelper.LineLineIntersect(c, altitudeFootC, a, altitudeFootA);
			return new Point(
				(intersectionA.Value.X + intersectionB.Value.X + intersectionC.Value.X) / 3.0,
				(intersectionA.Value.Y + intersectionB.Value.Y + intersectionC.Value.Y) / 3.0);
		}
		/// <summary>
		/// 点v 与宽高的消失点, 的实际偏移量, 与中点间的距离
		/// f^2 = - v・v'
		/// </summary>
		public static double FocalLength(Vector3D vp1, Vector3D vp2)
		{
			// With coordinates taken relative to the principal point, f² = -(v·v') / (z z').
			// Example: (100, 0, 1) and (-400, 0, 1) give 40000 / 1, so f = 200. A positive dot
			// product gives NaN from Math.Sqrt.
			return Math.Sqrt((vp1.X * vp2.X + vp1.Y * vp2.Y) / -(vp1.Z * vp2.Z));
		}

		public static double FocalLength(Point vp1, Point vp2)
		{
			return FocalLength(new Vector3D(vp1.X, vp1.Y, 1.0), new Vector3D(vp2.X, vp2.Y, 1.0));
		}

		public static double FocalLength(Segment[] segments)
		{
			// Needs at least four segments. Coordinates are not shifted, so the origin serves as
			// the principal point.
			var firstVanishingPoint = Vector3D.CrossProduct(segments[0].ToVector3D(), segments[1].ToVector3D());
			var secondVanishingPoint = Vector3D.CrossProduct(segments[2].ToVector3D(), segments[3].ToVector3D());
			return FocalLength(firstVanishingPoint, secondVanishingPoint);
		}

		public static double FocalLength(Vector3D v1, Vector3D v2, Vector3D p)
		{
			// Z = 0 here keeps Z = 1 after the subtraction below, which only moves X and Y.
			var principalPoint = new Vector3D(p.X / p.Z, p.Y / p.Z, 0.0);
			v1 = v1 / v1.Z - principalPoint;
			v2 = v2 / v2.Z - principalPoint;
			return Math.Sqrt((v1.X * v2.X + v1.Y * v2.Y) / -(v1.Z * v2.Z));
		}

		public static double FocalLength35mm(Vector3D v1, Vector3D v2, Vector3D p, double resolution, double sensorMM = 35.0)
		{
			// Rescales pixels to millimetres; e.g. f = 1000 px, resolution 2000, sensor 35 gives
			// 17.5.
			return FocalLength(v1, v2, p) * sensorMM / resolution;
		}

		public static double GetZenithAngle(Vector3D vZenith, Vector3D pp)
		{
			if (vZenith.IsFinite())
			{
				return GetZenithAngle(vZenith.ToPoint() - pp.ToPoint());
			}
			return GetZenithAngle(vZenith.ToVector());
		}

		public static double GetZenithAngle(Vector vZenithDirection)
		{
			// The reference axis takes the sign of the direction's Y, so the angle in degrees is
			// measured from the nearer vertical half-axis. A Y of 0 gives a zero reference vector.
			return Vector.AngleBetween(new Vector(0.0, Math.Sign(vZenithDirection.Y)), vZenithDirection);
		}

		public static Vector3D FindThirdVanishingPoint(Vector3D v1, Vector3D v2, Vector3D p)
		{
			var principalPoint = new Vector3D(p.X / p.Z, p.Y / p.Z, 0.0);
			v1 = v1 / v1.Z - principalPoint;
			v2 = v2 / v2.Z - principalPoint;
			// Dividing by f turns each point into a camera ray (x/f, y/f, 1). For orthogonal
			// vanishing directions, the cross product of two rays gives the third.
			double focalLength = FocalLength(v1, v2);
			v1.X /= focalLength;
			v1.Y /= focalLength;
			v2.X /= focalLength;
			v2.Y /= focalLength;
			var thirdVanishingPoint = Vector3D.CrossProduct(v1, v2);
			// Normalising to Z = 1 before scaling back by f puts the result in image units; adding
			// the Z = 0 principal point keeps Z at 1.
			thirdVanishingPoint /= thirdVanishingPoint.Z;
			thirdVanishingPoint.X *= focalLength;
			thirdVanishingPoint.Y *= focalLength;
			return thirdVanishingPoint + principalPoint;
		}

		public static Vector3D FindThirdVanishingPoint(Vector3D v1, Vector3D v2, Vector3D p, double f)
		{
			var principalPoint = new Vector3D(p.X / p.Z, p.Y / p.Z, 0.0);
			v1 = v1 / v1.Z - principalPoint;
			v2 = v2 / v2.Z - principalPoint;
			v1.X /= f;
			v1.Y /= f;
			v2.X /= f;
			v2.Y /= f;
			var thirdVanishingPoint = Vector3D.CrossProduct(v1, v2);
			thirdVanishingPoint /= thirdVanishingPoint.Z;
			thirdVanishingPoint.X *= f;
			thirdVanishingPoint.Y *= f;
			return thirdVanishingPoint + principalPoint;
		}

		public static Vector3D FindThirdVanishingPoint(Vector3D v1, Vector3D v2, double focalLength)
		{
			// v1 and v2 are struct copies, so the caller's values stay unchanged. No principal
			// point shift or Z normalisation happens here, so the inputs must already be relative
			// to it, and the result keeps the cross product's Z.
			v1.X /= focalLength;
			v1.Y /= focalLength;
			v2.X /= focalLength;
			v2.Y /= focalLength;
			var result = Vector3D.CrossProduct(v1, v2);
			result.X *= focalLength;
			result.Y *= focalLength;
			return result;
		}

		public static Vector3D Project(this Vector3D v)
		{
			if (v.Z != 0.0)
			{
				return new Vector3D(v.X / v.Z, v.Y / v.Z, 1.0);
			}
			return v;
		}
	}
}
