/*
 * Represents a line in the plane as the points p with Normal·p + D = 0, and builds parsing,
 * formatting, affine transformation, offsetting and intersection on that equation. Distances and
 * ray parameters come straight from it, so they are Euclidean values only while Normal has unit
 * length. Transform and Normalize produce a unit normal, but the constructors keep whatever normal
 * they are given.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

using System.Windows.Media;

namespace System.Windows;

public struct Plane2D : IFormattable
{
    internal Vector _normal;
    internal double _d;

    public Vector Normal
    {
        readonly get
        {
            return _normal;
        }

        set
        {
            _normal = value;
        }
    }

    public double D
    {
        readonly get
        {
            return _d;
        }

        set
        {
            _d = value;
        }
    }

    public Plane2D(Vector normal, double d)
    {
        _normal = normal;
        _d      = d;
    }

    /// <summary>
    /// Setting D to minus the dot product makes the given point satisfy the line equation; normal
    /// (0,1) through (3,2) gives D = -2, the line y = 2.
    /// </summary>
    public Plane2D(Vector normal, Point pointOnPlane)
    {
        _normal = normal;
        _d      = -(normal.X * pointOnPlane.X + normal.Y * pointOnPlane.Y);
    }

    public Plane2D(double x, double y, double d)
    {
        _normal = new(x, y);
        _d      = d;
    }

    public static bool operator ==(Plane2D plane1, Plane2D plane2)
    {
        // Uses exact == on the components, so a NaN D makes a plane unequal to itself here, while
        // the Equals methods below use double.Equals, which counts NaN as equal to NaN.
        return plane1.Normal == plane2.Normal && plane1.D == plane2.D;
    }

    public static bool operator !=(Plane2D plane1, Plane2D plane2)
    {
        return !(plane1 == plane2);
    }

    public static bool Equals(Plane2D plane1, Plane2D plane2)
    {
        if(plane1.Normal.Equals(plane2.Normal))
        {
            return plane1.D.Equals(plane2.D);
        }
        return false;
    }

    public override bool Equals(object o)
    {
        if (o == null || !(o is Plane2D))
        {
            return false;
        }

        Plane2D value = (Plane2D)o;
        return Equals(this, value);
    }

    public bool Equals(Plane2D value)
    {
        return Equals(this, value);
    }

    public override int GetHashCode()
    {
        return Normal.GetHashCode() ^ D.GetHashCode();
    }

    public static Plane2D Parse(string source)
    {
        var helper = new TokenizerHelper2(source, CultureInfo.InvariantCulture);
        string s = helper.NextTokenRequired();
        var result = new Plane2D(new(Convert.ToDouble(s, CultureInfo.InvariantCulture),
                Convert.ToDouble(helper.NextTokenRequired(), CultureInfo.InvariantCulture)),
                Convert.ToDouble(helper.NextTokenRequired(), CultureInfo.InvariantCulture));

        helper.LastTokenRequired();

        return result;
    }

    public override string ToString()
    {
        return ConvertToString(null, null);
    }

    public string ToString(IFormatProvider provider)
    {
        return ConvertToString(null, provider);
    }

    string IFormattable.ToString(string format, IFormatProvider provider)
    {
        return ConvertToString(format, provider);
    }
    internal string ConvertToString(string format, IFormatProvider provider)
    {
        // Index 0 is the provider's list separator and indices 1 to 3 are normal X, normal Y and
        // D, the same order Parse reads them in.
        var separator = TokenizerHelper2.GetNumericListSeparator(provider);
        return string.Format(
            provider,
            "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + '}', separator,
            _normal.X, _normal.Y, _d);
    }

    /// <summary>
    /// Example: normal (0,1), D -2 and point (5,5) give 5 - 2 = 3; the result is scaled by the
    /// normal's length when that length is not 1.
    /// </summary>
    public double GetSignedDistanceFromPoint(Point point)
    {
        return point.AsVector().Dot(_normal) + _d;
    }

    public void Transform(Media.Matrix transform)
    {
        // A point on the line, the normal times -D, goes through the full matrix before the normal
        // is overwritten; it lies on the line only when the normal has unit length.
        Point pt = transform.Transform((Point)(_normal * (-_d)));
        // The normal goes through the inverse transpose of the matrix without its translation,
        // so it stays perpendicular to the moved line.
        double det = transform.M11 * transform.M22 - transform.M12 * transform.M21;
        _normal = new Vector((transform.M22 * _normal.X - transform.M12 * _normal.Y) / det,
                             (transform.M11 * _normal.Y - transform.M21 * _normal.X) / det);
        _normal.Normalize();
        _d = -(_normal.X * pt.X + _normal.Y * pt.Y);
    }

    public void Offset(double offset)
    {
        // Shifts the line along its normal: normal (0,1) with D -2 (y = 2) and offset 1 gives D
        // -3, the line y = 3, and every signed distance drops by 1.
        _d -= offset;
    }

    public static Plane2D Transform(Plane2D plane, Media.Matrix matrix)
    {
        // The plane arrives as a copy passed by value, so the caller's plane is left unchanged and
        // the moved copy is returned.
        plane.Transform(matrix);
        return plane;
    }

    public static Plane2D Offset(Plane2D plane, double offset)
    {
        plane.Offset(offset);
        return plane;
    }

    /// <summary>
    /// t is the fraction of start-to-end and is not clamped, so the point may lie outside the two
    /// points; a line parallel to this one gives false and (0,0).
    /// </summary>
    public bool IntersectWithLine(Point start, Point end, out Point result)
    {
        var delta = end.Subtract(start);
        if(IntersectWithRay(start, delta, out double t))
        {
            result = new(start.X + delta.X * t, start.Y + delta.Y * t);
            return true;
        }
        result = new(0, 0);
        return false;
    }

    public bool IntersectWithRay(Ray ray, out double t)
    {
        return IntersectWithRay(ray.Origin, ray.Direction, out t);
    }

    private bool IntersectWithRay(Point origin, Vector direction, out double t)
    {
        t = Normal.Dot(direction);
        if(Math.Abs(t) < double.Epsilon)
        {
            t = double.NaN;
            return false;
        }
        // Solves Normal·(origin + t·direction) + D = 0; normal (0,1), D -2, origin (0,0) and
        // direction (0,1) give t = 2. A negative t is a point behind the origin.
        t = -(Normal.Dot(origin.AsVector()) + D) / t;
        return true;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static Plane2D Normalize(Plane2D value)
    {
        double norm = value.Normal.X * value.Normal.X + value.Normal.Y * value.Normal.Y;
        if (Math.Abs(norm - 1.0d) < 1.1920928955078125E-07)
        {
            return value;
        }
        double inverse = 1 / Math.Sqrt(norm);
        // D is scaled with the normal so the same line is described: normal (0,2) with D -4
        // becomes normal (0,1) with D -2.
        return new(value.Normal.X * inverse, value.Normal.Y * inverse, value.D * inverse);

    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double DotCoordinate(Plane2D plane, Point value)
    {
        return plane.Normal.X * value.X + plane.Normal.Y * value.Y + plane.D;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double DotNormal(Plane2D plane, Vector value)
    {
        return plane.Normal.X * value.X + plane.Normal.Y * value.Y;
    }
}
