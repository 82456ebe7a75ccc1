/*
 * Treats a Vector3D as 2D homogeneous coordinates with Z as the weight. Points with a Z of 0 lie
 * at infinity, and a line (X, Y, Z) holds the points where X·x + Y·y + Z = 0. Cross products join
 * two points into a line or meet two lines in a point. The other methods build on these for
 * distances, angles and perpendicular feet, and, from vanishing points, for a focal length and a
 * principal point.
 */
using System.Windows;

namespace System.Windows.Media.Media3D
{
    public static class Homogeneous
    {
        /// <summary>
        /// Points at infinity have no Cartesian position, so their raw X is returned instead of
        /// dividing by zero.
        /// </summary>
        public static double GetX(this Vector3D point) => point.Z == 0.0 ? point.X : point.X / point.Z;

        public static double GetY(this Vector3D point) => point.Z == 0.0 ? point.Y : point.Y / point.Z;

        public static Vector3D ScalePoint(this Vector3D point, double scaleX, double scaleY) => new Vector3D(point.X * scaleX, point.Y * scaleY, point.Z);

        public static Vector3D ScalePoint(this Vector3D point, double scale) => new Vector3D(point.X * scale, point.Y * scale, point.Z);

        /// <summary>
        /// Normalizes to a Z of 1 before adding, so the result has weight 1; points at infinity are
        /// returned unchanged.
        /// </summary>
        public static Vector3D TranslatePoint(this Vector3D point, double x, double y) => point.Z == 0.0 ? point : new Vector3D(point.X / point.Z + x, point.Y / point.Z + y, 1.0);

        public static Vector3D TranslatePoint(this Vector3D point, Vector offset) => point.Z == 0.0 ? point : new Vector3D(point.X / point.Z + offset.X, point.Y / point.Z + offset.Y, 1.0);

        /// <summary>
        /// Has no zero check, so a Z of 0 yields infinite or NaN coordinates.
        /// </summary>
        public static Vector3D NormalizePoint(this Vector3D point) => new Vector3D(point.X / point.Z, point.Y / point.Z, 1.0);

        /// <summary>
        /// Scales (X, Y) to unit length so that a dot product with a normalized point gives the
        /// signed distance. Dividing first by the larger of |X| and |Y| keeps the squared terms
        /// near 1. Example: (3, 4, 10) becomes (0.75, 1, 2.5) and then (0.6, 0.8, 2). If X and Y
        /// are both 0 the scale is infinite and the result is not finite.
        /// </summary>
        public static Vector3D NormalizeLine(this Vector3D line)
        {
            double scale = 1.0 / Math.Max(Math.Abs(line.X), Math.Abs(line.Y));
            line.X *= scale;
            line.Y *= scale;
            line.Z *= scale;
            double length = 1.0 / Math.Sqrt(line.X * line.X + line.Y * line.Y);
            return new Vector3D(line.X * length, line.Y * length, line.Z * length);
        }

        /// <summary>
        /// Normalizes a point at infinity like a line, giving a unit direction with a Z of 0; any
        /// other point is brought to a Z of 1.
        /// </summary>
        public static Vector3D SafeNormalize(this Vector3D point) => point.Z == 0.0 ? new Vector3D(point.X, point.Y, point.Z).NormalizeLine() : new Vector3D(point.X / point.Z, point.Y / point.Z, 1.0);

        public static Vector3D LineThrough(this Vector3D point1, Vector3D point2) => Vector3D.CrossProduct(point1, point2);

        public static Vector3D LineIntersect(this Vector3D line1, Vector3D line2) => Vector3D.CrossProduct(line1, line2);

        /// <summary>
        /// With the principal point at the origin, returns the line (x/f², y/f², 1) for the
        /// normalized point. The overload below measures v relative to a principal point p instead;
        /// for v at infinity it leaves Z at 0 and ignores p.
        /// </summary>
        public static Vector3D PolarLine(this Vector3D v, double focalLength)
        {
            v = v.NormalizePoint();
            double inverseFocalSquared = 1.0 / (focalLength * focalLength);
            return new Vector3D(v.X * inverseFocalSquared, v.Y * inverseFocalSquared, 1.0);
        }

        public static Vector3D PolarLine(this Vector3D v, Vector3D p, double focalLength)
        {
            double inverseFocalSquared = 1.0 / (focalLength * focalLength);
            return v.Z != 0.0 ? new Vector3D((v.X / v.Z - p.X / p.Z) * inverseFocalSquared, (v.Y / v.Z - p.Y / p.Z) * inverseFocalSquared, 1.0) : new Vector3D(v.X * inverseFocalSquared, v.Y * inverseFocalSquared, v.Z);
        }

        /// <summary>
        /// Gives the angle of the line's (X, Y) normal in degrees, with Y negated before
        /// Math.Atan2.
        /// </summary>
        public static double LineAngle(this Vector3D line) => Math.Atan2(-line.Y, line.X) * 57.29577951308232;

        public static double LineAngleRadians(this Vector3D line) => Math.Atan2(-line.Y, line.X);

        /// <summary>
        /// Dividing by point.Z and by the length of the line normal gives the Euclidean distance
        /// for any scaling of either vector. The _N variants skip that division, so they equal the
        /// distance only for a point with a Z of 1 and a line passed through NormalizeLine.
        /// </summary>
        public static double PointLineDistance(this Vector3D point, Vector3D line) => Math.Abs(Vector3D.DotProduct(point, line) / (point.Z * Math.Sqrt(line.X * line.X + line.Y * line.Y)));

        public static double PointLineSignedDistance(this Vector3D point, Vector3D line) => Vector3D.DotProduct(point, line) / (point.Z * Math.Sqrt(line.X * line.X + line.Y * line.Y));

        public static double PointLineDistance_N(this Vector3D point, Vector3D line) => Math.Abs(Vector3D.DotProduct(point, line));

        public static double PointLineSignedDistance_N(this Vector3D point, Vector3D line) => Vector3D.DotProduct(point, line);

        public static double LineAngleBetween(this Vector3D line1, Vector3D line2) => Vector3D.AngleBetween(new Vector3D(line1.X, line1.Y, 0.0), new Vector3D(line2.X, line2.Y, 0.0));

        /// <summary>
        /// For points with a Z of 1 this is (p1.Y − p2.Y, p2.X − p1.X, 0), a direction at right
        /// angles to the segment; for example, (0, 0, 1) and (2, 0, 1) give (0, 2, 0).
        /// </summary>
        public static Vector3D LineNormal(this Vector3D p1, Vector3D p2) => new Vector3D(p1.Y * p2.Z - p2.Y * p1.Z, p2.X * p1.Z - p1.X * p2.Z, 0.0);

        public static double Determinant(this Vector3D v1, Vector3D v2)
        {
            v1 = v1.NormalizePoint();
            v2 = v2.NormalizePoint();
            return v1.X * v2.Y - v1.Y * v2.X;
        }

        /// <summary>
        /// Applies the chord formula 2·asin(|a − b| / 2) to unit normals, which stays accurate for
        /// small angles. When the normals point apart it measures against −line1 and subtracts from
        /// π, so the result lies between 0 and π. Example: normals (1, 0) and (0, 1) give a chord
        /// of √2 and a result of π/2.
        /// </summary>
        public static double LineAngleBetweenRadians(this Vector3D line1, Vector3D line2)
        {
            line1 = new Vector3D(line1.X, line1.Y, 0.0).NormalizeLine();
            line2 = new Vector3D(line2.X, line2.Y, 0.0).NormalizeLine();
            return Vector3D.DotProduct(line1, line2) >= 0.0 ? 2.0 * Math.Asin((line1 - line2).Length / 2.0) : 3.1415926535897931 - 2.0 * Math.Asin((-line1 - line2).Length / 2.0);
        }

        /// <summary>
        /// For two vanishing points of orthogonal directions, with the principal point at the
        /// origin, x1·x2 + y1·y2 = −f² after normalizing. Example: (2, 0, 1) and (−8, 0, 1) give
        /// 16, so the focal length is 4. A point at infinity yields +∞, a zero product yields 0 and
        /// a negative result yields NaN, and all three cases return false.
        /// </summary>
        public static bool TryGetFocalLength(
          Vector3D v1,
          Vector3D v2,
          out double focalLength)
        {
            if (v1.Z == 0.0 || v2.Z == 0.0)
            {
                focalLength = double.PositiveInfinity;
                return false;
            }
            double x = (v1.X * v2.X + v1.Y * v2.Y) / -(v1.Z * v2.Z);
            if (x > 0.0)
            {
                focalLength = Math.Sqrt(x);
                return true;
            }
            focalLength = x == 0.0 ? 0.0 : double.NaN;
            return false;
        }

        /// <summary>
        /// (X, Y, 0) is the point at infinity along the line's normal, so crossing it with point
        /// gives the line through point at right angles to line.
        /// </summary>
        public static Vector3D Perpendicular(this Vector3D line, Vector3D point) => Vector3D.CrossProduct(new Vector3D(line.X, line.Y, 0.0), point);

        public static Vector3D ClosestPointOnLineOld(this Vector3D point, Vector3D line) => new Vector3D()
        {
            X = line.Y * (line.Y * point.X - line.X * point.Y) - line.X * line.Z,
            Y = (-line.X * (line.Y * point.X - line.X * point.Y) - line.Y * line.Z),
            Z = point.Z * (line.X * line.X + line.Y * line.Y)
        };

        /// <summary>
        /// Meets that perpendicular with line to get the foot of the perpendicular, returned
        /// without normalizing its weight.
        /// </summary>
        public static Vector3D ClosestPointOnLine(this Vector3D point, Vector3D line) => Vector3D.CrossProduct(Vector3D.CrossProduct(new Vector3D(line.X, line.Y, 0.0), point), line);

        /// <summary>
        /// Returns infinity when either point lies at infinity.
        /// </summary>
        public static double PointDistance(this Vector3D point1, Vector3D point2) => point1.Z == 0.0 || point2.Z == 0.0 ? double.PositiveInfinity : PointExtensions.Distance(Homography.ToPoint(point1), Homography.ToPoint(point2));

        public static Vector3D Midpoint(this Vector3D point1, Vector3D point2) => Homography.ToVector3D(PointExtensions.Midpoint(Homography.ToPoint(point1), Homography.ToPoint(point2)));

        public static Vector3D ClosestPointOnLine(
          this Vector3D point,
          Vector3D lineStart,
          Vector3D lineEnd)
        {
            return point.ClosestPointOnLine(lineStart.LineThrough(lineEnd));
        }

        /// <summary>
        /// Computes the orthocenter of the triangle formed by three vanishing points by meeting two
        /// altitudes, each running through a vertex and its foot on the opposite side. Returns
        /// false when the altitudes are parallel; otherwise it returns true only when the point
        /// lies inside the triangle. Vertices at infinity are replaced by points reached from the
        /// principal point along ToVectorInf with the factor 1000000, so the triangle test still
        /// gets finite corners.
        /// </summary>
        public static bool TryGetPrincipalPoint(
          Vector3D v1,
          Vector3D v2,
          Vector3D v3,
          out Vector3D p)
        {
            Vector3D foot1 = v1.ClosestPointOnLine(v2, v3);
            Vector3D foot2 = v2.ClosestPointOnLine(v3, v1);
            Vector3D line1 = v1.LineThrough(foot1);
            Vector3D line2 = v2.LineThrough(foot2);
            p = line1.LineIntersect(line2);
            if (p.Z == 0.0)
                return false;
            p = p.NormalizePoint();
            if (Homography.IsFinite(v1) && Homography.IsFinite(v2) && Homography.IsFinite(v3))
                return CollisionHelper.PointInTriangle(Homography.ToPoint(p), Homography.ToPoint(v1), Homography.ToPoint(v2), Homography.ToPoint(v3));
            Point principal = Homography.ToPoint(p);
            Point b1 = Homography.IsFinite(v1) ? Homography.ToPoint(v1) : principal + Homography.ToVectorInf(v1, 1000000.0);
            Point b2 = Homography.IsFinite(v2) ? Homography.ToPoint(v2) : principal + Homography.ToVectorInf(v2, 1000000.0);
            Point b3 = Homography.IsFinite(v3) ? Homography.ToPoint(v3) : principal + Homography.ToVectorInf(v3, 1000000.0);
            return CollisionHelper.PointInTriangle(principal, b1, b2, b3);
        }
    }
}
