/*
 * Holds a ray as an origin and a direction vector, with equality, invariant-culture parsing,
 * formatting in the order origin X, origin Y, direction X, direction Y, and evaluation at a
 * parameter t. The direction is not normalized, so t counts multiples of it: a ray built from two
 * points reaches the second one at t = 1.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace System.Windows;

public struct Ray : IFormattable
{
    internal Point _origin;
    internal Vector _direction;

    public Point Origin
    {
        readonly get
        {
            return _origin;
        }

        set
        {
            _origin = value;
        }
    }

    public Vector Direction
    {
        readonly get
        {
            return _direction;
        }

        set
        {
            _direction = value;
        }
    }

    public Ray(Point origin, Vector direction)
    {
        _origin    = origin;
        _direction = direction;
    }

    public Ray(Point origin, Point end)
    {
        _origin    = origin;
        _direction = end - origin;
    }

    public static bool operator ==(Ray ray1, Ray ray2)
    {
        // Exact comparison on the components; the Equals methods below go through Point.Equals and
        // Vector.Equals instead.
        return ray1.Origin == ray2.Origin && ray1.Direction == ray2.Direction;
    }

    public static bool operator !=(Ray ray1, Ray ray2)
    {
        return !(ray1 == ray2);
    }

    public static bool Equals(Ray ray1, Ray ray2)
    {
        if(ray1.Origin.Equals(ray2.Origin))
        {
            return ray1.Direction.Equals(ray2.Direction);
        }
        return false;
    }

    public override bool Equals(object o)
    {
        if (o == null || !(o is Ray))
        {
            return false;
        }

        Ray value = (Ray)o;
        return Equals(this, value);
    }

    public bool Equals(Ray value)
    {
        return Equals(this, value);
    }

    public override int GetHashCode()
    {
        return Origin.GetHashCode() ^ Direction.GetHashCode();
    }

    public static Ray Parse(string source)
    {
        var helper = new TokenizerHelper2(source, CultureInfo.InvariantCulture);
        string s = helper.NextTokenRequired();
        var result = new Ray(new Point(Convert.ToDouble(s, CultureInfo.InvariantCulture),
                Convert.ToDouble(helper.NextTokenRequired(), CultureInfo.InvariantCulture)),
                new Vector(Convert.ToDouble(helper.NextTokenRequired(), CultureInfo.InvariantCulture),
                Convert.ToDouble(helper.NextTokenRequired(), CultureInfo.InvariantCulture)));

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
        var separator = TokenizerHelper2.GetNumericListSeparator(provider);
        return string.Format(
            provider,
            "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + '}', separator,
            _origin.X, _origin.Y, _direction.X, _direction.Y);
    }

    public Ray Transform(Matrix matrix)
    {
        return new(matrix.Transform(_origin), matrix.Transform(_direction));
    }

    public Point Evaluate(double t)
    {
        return new Point(_origin.X + _direction.X * t, _origin.Y + _direction.Y * t);
    }

    public Point IntersectWithRay(Ray ray)
    {
        // Both rays are treated as infinite lines, and nothing keeps the meeting point in front of
        // either origin. inv is one over the cross product of the two directions; parallel
        // directions make it infinite, so the coordinates come out infinite or NaN instead of
        // throwing.
        var inv = 1 / (ray.Direction.Y * _direction.X - _direction.Y * ray.Direction.X);
        // l1x and l2x are the values direction.Y·x - direction.X·y takes at each origin, the same
        // at every point on that line, and the return solves the two line equations by Cramer's
        // rule. Example: origin (0,0) direction (1,0) against origin (2,-1) direction (0,1) gives
        // inv 1, l1x 0, l2x 2 and the point (2,0).
        var l1x = _direction.Y * _origin.X - _direction.X * _origin.Y;
        var l2x = ray.Direction.Y * ray.Origin.X - ray.Direction.X * ray.Origin.Y;

        return new((_direction.X * l2x - ray.Direction.X * l1x) * inv, (_direction.Y * l2x - ray.Direction.Y * l1x) * inv);
    }
}
