#pragma warning disable 1591
namespace System.Windows;

public static class VectorExtensions
{
    public static Vector BaryCentric(this Vector v1, Vector v2, Vector v3, float f, float g) => v1 + f * (v2 - v1) + g * (v3 - v1);

    public static Vector BasisX(this Media.Matrix matrix) => new Vector(matrix.M11, matrix.M12);

    public static bool IsZero(this Vector v) => v.X.IsZero() && v.Y.IsZero();

    public static Vector BasisY(this Media.Matrix matrix) => new Vector(matrix.M21, matrix.M22);

    public static Vector Perpendicular(this Vector vector) => new Vector(-vector.Y, vector.X);

    public static double Dot(this Vector vector1, Vector vector2) => vector1.X * vector2.X + vector1.Y * vector2.Y;

    public static bool IsClose(this Vector vector1, Vector vector2) => vector1.X.IsClose(vector2.X) && vector1.Y.IsClose(vector2.Y);

    /// <summary>
    /// Vectors shorter than the tolerance are never opposite; otherwise the cosine of the angle
    /// between them must be below -0.99999.
    /// </summary>
    public static bool IsOpposite(this Vector vector1, Vector vector2)
    {
        double lengthSquared1 = vector1.LengthSquared;
        double lengthSquared2 = vector2.LengthSquared;
        return lengthSquared1 >= Tolerances.SquaredDistanceTolerance && lengthSquared2 >= Tolerances.SquaredDistanceTolerance && vector1.Dot(vector2) / Math.Sqrt(lengthSquared1 * lengthSquared2) < -0.99999;
    }

    public static Vector Normalized(this Vector vector)
    {
        var vector1 = new Vector(vector.X, vector.Y);
        double length = vector1.Length;
        // A near-zero vector returns (0,1) instead of dividing by zero.
        return length <= Tolerances.DistanceTolerance ? new Vector(0.0, 1.0) : vector1 / length;
    }

    public static Vector Rotated(this Vector vector, double angle)
    {
        angle = angle.ToRadians();
        double num1 = Math.Cos(angle);
        double num2 = Math.Sin(angle);
        // This is a standard rotation matrix; the angle is in degrees and is converted to radians
        // first.
        return new Vector(vector.X * num1 + vector.Y * -num2, vector.X * num2 + vector.Y * num1);
    }

    public static Vector GetCorrespondingVector(
      this Vector vector,
      Media.Matrix transform,
      int axisConstraint)
    {
        Vector vector1 = axisConstraint != 0 ? vector.Snap(axisConstraint) : vector;
        Media.Matrix matrix = transform;
        // Invert throws for a singular matrix.
        matrix.Invert();
        return vector1 * matrix;
    }

    public static Vector Snap(this Vector vector, int axisCount)
    {
        double num1 = 0.0;
        Vector vector1 = vector;
        for (int index = 0; index < axisCount; ++index)
        {
            // The axes are spread evenly from +X; an axisCount of 4 tests 0°, 90°, 180° and 270°.
            double num2 = Math.PI * 2.0 * index / axisCount;
            var vector2 = new Vector(Math.Cos(num2), Math.Sin(num2));
            double num3 = vector * vector2;
            // Only a positive projection counts, so a vector that projects onto no axis, or an
            // axisCount of 0, returns the input unchanged.
            if (num3 > num1)
            {
                num1 = num3;
                vector1 = vector2 * num3;
            }
        }
        return vector1;
    }

    public static Vector Snap(this Vector vector, int axisCount, out int axisIndex)
    {
        double num1 = 0.0;
        Vector vector1 = vector;
        // Stays -1 when no axis was chosen.
        axisIndex = -1;
        for (int index = 0; index < axisCount; ++index)
        {
            double num2 = Math.PI * 2.0 * index / axisCount;
            var vector2 = new Vector(Math.Cos(num2), Math.Sin(num2));
            double num3 = vector * vector2;
            if (num3 > num1)
            {
                num1 = num3;
                vector1 = vector2 * num3;
                axisIndex = index;
            }
        }
        return vector1;
    }

    public static Vector FromAngle(double angle)
    {
        angle = angle.ToRadians();
        return new Vector(Math.Cos(angle), Math.Sin(angle));
    }

    public static double AngleInDegrees(this Vector vector) => Math.Atan2(vector.Y, vector.X).ToDegrees();

    public static double AngleInRadians(this Vector vector) => Math.Atan2(vector.Y, vector.X);

    public static Vector Lerp(Vector vector1, Vector vector2, double alpha) => vector1 + alpha * (vector2 - vector1);

    public static double DotProduct(Vector v1, Vector v2) => v1.X * v2.X + v1.Y * v2.Y;

    /// <summary>
    /// Retourne l'angle entre deux vecteurs en RADIANS
    /// </summary>
    public static double GetAngle(Vector v1, Vector v2)
    {
        // Normalize on a zero vector produces NaN, and the clamp cannot remove it, so the check
        // below throws.
        v1.Normalize();
        v2.Normalize();
        // The dot product is clamped to [-1,1] because rounding can push it just past that range
        // and make Acos return NaN.
        double angle = Math.Acos(Math.Min(Math.Max(VectorExtensions.DotProduct(v1, v2), -1.0), 1.0));
        if (double.IsNaN(angle))
            throw new ArgumentException("angle est Nan !!");
        return angle;
    }

    public static Vector Perp(Vector vector) => new Vector(-vector.Y, vector.X);

    /// <summary>
    /// Equals -(v1 × v2) in the usual cross-product sign convention.
    /// </summary>
    public static double PerpDot(this Vector vector1, Vector vector2) => vector1.X * -vector2.Y + vector1.Y * vector2.X;

    public static Vector Normal(Point point1, Point point2)
    {
        var vector = new Vector(point1.Y - point2.Y, point2.X - point1.X);
        vector.Normalize();
        return vector;
    }

    /// <summary>
    /// The normal at point2 is perpendicular to the average of the unit directions of the incoming
    /// and outgoing edges.
    /// </summary>
    public static Vector Normal(Point point1, Point point2, Point point3)
    {
        Vector vector1 = point2.Subtract(point1);
        Vector vector2 = point3.Subtract(point2);
        vector1.Normalize();
        vector2.Normalize();
        Vector vector = vector1 + vector2;
        vector.Normalize();
        return new Vector(-vector.Y, vector.X);
    }
}
#pragma warning restore 1591
