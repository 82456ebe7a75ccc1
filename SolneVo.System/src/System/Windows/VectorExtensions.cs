/*
 * Extension and static helpers for WPF Vector: products, angles, rotation, normalizing, snapping
 * to evenly spaced axes, and normals of lines and polylines. Degenerate lengths are handled per
 * method. Normalized falls back to a fixed unit vector, and IsOpposite rejects short vectors. The
 * methods that call Vector.Normalize get NaN components from a zero vector, which GetAngle turns
 * into an exception.
 */
#pragma warning disable 1591
namespace System.Windows;

public static class VectorExtensions
{
    /// <summary>
    /// f and g weight the edges out of v1: f = g = 0 gives v1, and f = 1 with g = 0 gives v2.
    /// </summary>
    public static Vector BaryCentric(this Vector v1, Vector v2, Vector v3, float f, float g) => v1 + f * (v2 - v1) + g * (v3 - v1);

    /// <summary>
    /// The first row of the matrix, which is where the unit x vector (1, 0) is mapped, ignoring
    /// translation.
    /// </summary>
    public static Vector BasisX(this Media.Matrix matrix) => new Vector(matrix.M11, matrix.M12);

    public static bool IsZero(this Vector v) => v.X.IsZero() && v.Y.IsZero();

    public static Vector BasisY(this Media.Matrix matrix) => new Vector(matrix.M21, matrix.M22);

    /// <summary>
    /// A quarter turn toward positive Y: (1, 0) becomes (0, 1). Perp does the same.
    /// </summary>
    public static Vector Perpendicular(this Vector vector) => new Vector(-vector.Y, vector.X);

    public static double Dot(this Vector vector1, Vector vector2) => vector1.X * vector2.X + vector1.Y * vector2.Y;

    public static bool IsClose(this Vector vector1, Vector vector2) => vector1.X.IsClose(vector2.X) && vector1.Y.IsClose(vector2.Y);

    public static bool IsOpposite(this Vector vector1, Vector vector2)
    {
        double lengthSquared1 = vector1.LengthSquared;
        double lengthSquared2 = vector2.LengthSquared;
        // Both squared lengths must reach SquaredDistanceTolerance, so a near-zero vector is never
        // opposite. The cosine threshold of -0.99999 accepts directions within about 0.26 degrees
        // of exactly reversed.
        return lengthSquared1 >= Tolerances.SquaredDistanceTolerance && lengthSquared2 >= Tolerances.SquaredDistanceTolerance && vector1.Dot(vector2) / Math.Sqrt(lengthSquared1 * lengthSquared2) < -0.99999;
    }

    public static Vector Normalized(this Vector vector)
    {
        var copy = new Vector(vector.X, vector.Y);
        double length = copy.Length;
        // Below DistanceTolerance, (0, 1) is returned rather than dividing by a near-zero length.
        return length <= Tolerances.DistanceTolerance ? new Vector(0.0, 1.0) : copy / length;
    }

    public static Vector Rotated(this Vector vector, double angle)
    {
        // The angle goes through ToRadians before the trig calls, which take radians. The formula
        // is the standard counterclockwise rotation, turning (1, 0) by a quarter turn into about
        // (0, 1).
        angle = angle.ToRadians();
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);
        return new Vector(vector.X * cos + vector.Y * -sin, vector.X * sin + vector.Y * cos);
    }

    public static Vector GetCorrespondingVector(
      this Vector vector,
      Media.Matrix transform,
      int axisConstraint)
    {
        // Snapping happens before inversion, so the constraint applies to axes in the caller's
        // space. Matrix is a struct, so Invert changes only the local copy; a non-invertible
        // transform makes it throw InvalidOperationException.
        Vector constrained = axisConstraint != 0 ? vector.Snap(axisConstraint) : vector;
        Media.Matrix inverse = transform;
        inverse.Invert();
        return constrained * inverse;
    }

    /// <summary>
    /// Among axisCount axes spaced evenly from angle 0, picks the axis with the largest positive
    /// projection (vector * axis is the dot product) and returns the vector projected onto it.
    /// Example: with axisCount 4, vector (3, 1) projects as 3, 1, -3 and -1, giving (3, 0). Ties
    /// keep the first axis. A zero vector, or an axisCount of 0 or less, returns the input
    /// unchanged. Trig rounding can leave tiny components, since the cosine of a quarter turn is
    /// not exactly 0.
    /// </summary>
    public static Vector Snap(this Vector vector, int axisCount)
    {
        double bestProjection = 0.0;
        Vector snapped = vector;
        for (int index = 0; index < axisCount; ++index)
        {
            double axisAngle = Math.PI * 2.0 * index / axisCount;
            var axis = new Vector(Math.Cos(axisAngle), Math.Sin(axisAngle));
            double projection = vector * axis;
            if (projection > bestProjection)
            {
                bestProjection = projection;
                snapped = axis * projection;
            }
        }
        return snapped;
    }

    public static Vector Snap(this Vector vector, int axisCount, out int axisIndex)
    {
        double bestProjection = 0.0;
        Vector snapped = vector;
        // axisIndex stays -1 when no axis has a positive projection and the input comes back
        // unchanged.
        axisIndex = -1;
        for (int index = 0; index < axisCount; ++index)
        {
            double axisAngle = Math.PI * 2.0 * index / axisCount;
            var axis = new Vector(Math.Cos(axisAngle), Math.Sin(axisAngle));
            double projection = vector * axis;
            if (projection > bestProjection)
            {
                bestProjection = projection;
                snapped = axis * projection;
                axisIndex = index;
            }
        }
        return snapped;
    }

    public static Vector FromAngle(double angle)
    {
        angle = angle.ToRadians();
        return new Vector(Math.Cos(angle), Math.Sin(angle));
    }

    /// <summary>
    /// Math.Atan2 returns -π to π, so the angle is signed and measured from +X.
    /// </summary>
    public static double AngleInDegrees(this Vector vector) => Math.Atan2(vector.Y, vector.X).ToDegrees();

    public static double AngleInRadians(this Vector vector) => Math.Atan2(vector.Y, vector.X);

    /// <summary>
    /// alpha is not clamped, so values outside 0..1 extrapolate.
    /// </summary>
    public static Vector Lerp(Vector vector1, Vector vector2, double alpha) => vector1 + alpha * (vector2 - vector1);

    public static double DotProduct(Vector v1, Vector v2) => v1.X * v2.X + v1.Y * v2.Y;

    /// <summary>
    /// Retourne l'angle entre deux vecteurs en RADIANS
    /// </summary>
    public static double GetAngle(Vector v1, Vector v2)
    {
        // The parameters are copies, so normalizing leaves the caller's vectors alone. A zero
        // vector becomes NaN, the clamp passes NaN through, and the check below throws. The clamp
        // catches dot products that rounding pushes slightly past ±1. The result lies in 0 to π
        // and carries no sign.
        v1.Normalize();
        v2.Normalize();
        double angle = Math.Acos(Math.Min(Math.Max(VectorExtensions.DotProduct(v1, v2), -1.0), 1.0));
        if (double.IsNaN(angle))
            throw new ArgumentException("angle est Nan !!");
        return angle;
    }

    public static Vector Perp(Vector vector) => new Vector(-vector.Y, vector.X);

    /// <summary>
    /// The negative of the usual 2D cross product: (1, 0) and (0, 1) give -1.
    /// </summary>
    public static double PerpDot(this Vector vector1, Vector vector2) => vector1.X * -vector2.Y + vector1.Y * vector2.X;

    public static Vector Normal(Point point1, Point point2)
    {
        // The direction point2 - point1, turned a quarter turn toward positive Y: (0, 0) to (2, 0)
        // gives (0, 1). Equal points give NaN after normalizing.
        var vector = new Vector(point1.Y - point2.Y, point2.X - point1.X);
        vector.Normalize();
        return vector;
    }

    public static Vector Normal(Point point1, Point point2, Point point3)
    {
        Vector incoming = point2.Subtract(point1);
        Vector outgoing = point3.Subtract(point2);
        incoming.Normalize();
        outgoing.Normalize();
        // The sum of the two unit directions bisects the turn at point2, so the normal lies midway
        // between the two segment normals. Example: (0, 0), (1, 0), (1, 1) gives about (-0.707,
        // 0.707). A path that doubles back sums to zero and gives NaN.
        Vector tangent = incoming + outgoing;
        tangent.Normalize();
        return new Vector(-tangent.Y, tangent.X);
    }
}
#pragma warning restore 1591
