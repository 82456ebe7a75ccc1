/*
 * Holds a line segment as two endpoints, with equality, invariant-culture parsing, formatting in
 * the order start X, start Y, end X, end Y, a segment-to-segment intersection test and conversion
 * to an implicit line equation. IntersectWithSegment relies on GetIntersection, which yields both
 * segments' parameters only when the segments cross within both ranges. The caller then uses only
 * this segment's fraction to place the point.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;

namespace System.Windows;

public partial struct Segment : IFormattable
{
    internal Point _start;
    internal Point _end;

    public Point Start
    {
        readonly get
        {
            return _start;
        }

        set
        {
            _start = value;
        }
    }

    public Point End
    {
        readonly get
        {
            return _end;
        }

        set
        {
            _end = value;
        }
    }

    public Segment(Point start, Point end)
    {
        _start  = start;
        _end    = end;
    }

    public Segment(double startX, double startY, double endX, double endY)
        : this(new Point(startX, startY), new Point(endX, endY))
    {
    }

    public static bool operator ==(Segment segment1, Segment segment2)
    {
        return segment1.Start == segment2.Start && segment1.End == segment2.End;
    }

    public static bool operator !=(Segment segment1, Segment segment2)
    {
        return !(segment1 == segment2);
    }

    public static bool Equals(Segment segment1, Segment segment2)
    {
        if(segment1.Start.Equals(segment2.Start))
        {
            return segment1.End.Equals(segment2.End);
        }
        return false;
    }

    public override bool Equals(object o)
    {
        if (o == null || !(o is Segment))
        {
            return false;
        }

        Segment value = (Segment)o;
        return Equals(this, value);
    }

    public bool Equals(Segment value)
    {
        return Equals(this, value);
    }

    public override int GetHashCode()
    {
        return Start.GetHashCode() ^ End.GetHashCode();
    }

    public static Segment Parse(string source)
    {
        var helper = new TokenizerHelper2(source, CultureInfo.InvariantCulture);
        string s = helper.NextTokenRequired();
        var result = new Segment(Convert.ToDouble(s, CultureInfo.InvariantCulture),
                Convert.ToDouble(helper.NextTokenRequired(), CultureInfo.InvariantCulture),
                Convert.ToDouble(helper.NextTokenRequired(), CultureInfo.InvariantCulture),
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
        var separator = TokenizerHelper2.GetNumericListSeparator(provider);
        return string.Format(
            provider,
            "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + '}', separator,
            _start.X, _start.Y, _end.X, _end.Y);
    }

    public Point? IntersectWithSegment(Segment segment)
    {
        // Stays null when the segments are parallel, collinear or miss each other; for (0,0)-(2,0)
        // against (1,-1)-(1,1), r is 0.5 and the point is (1,0).
        Point? result = null;

        if(GetIntersection(segment.Start, segment.End, out double r, out _))
        {
            result = Start.Add((End.Subtract(Start)) * r);
        }
        return result;
    }

    private bool GetIntersection(Point pt1, Point pt2, out double r, out double s)
    {
        var deltaY = End.Y - Start.Y;
        var otherDeltaY = pt2.Y - pt1.Y;
        var minusDeltaX = Start.X - End.X;
        var otherMinusDeltaX = pt1.X - pt2.X;
        // cross is the 2D cross product of the two directions written with negated x deltas; near
        // zero means parallel or collinear, and then no point is reported even when collinear
        // segments overlap.
        var cross = deltaY * otherMinusDeltaX - otherDeltaY * minusDeltaX;
        // Both out values are set to 0 first because the early returns must still assign them.
        r = 0;
        s = 0;
        if (DoubleExtensions.IsClose(cross, 0.0))
        {
            return false;
        }

        var otherDirection = pt2.Subtract(pt1);
        var direction = End.Subtract(Start);
        var startOffset = Start.Subtract(pt1);
        // rNumerator / denominator is the fraction r along this segment, and sNumerator / denominator is the fraction s
        // along the other. The sign-split tests keep both within 0 to 1 before any division.
        var rNumerator = startOffset.PerpDot(otherDirection);
        var denominator = otherDirection.PerpDot(direction);
        // The bounds are inclusive, so a crossing exactly at an endpoint of either segment still
        // counts as a hit.
        if (denominator > 0.0)
        {
            if (rNumerator < 0.0 || rNumerator > denominator)
            {
                return false;
            }
        }
        else if (rNumerator > 0.0 || rNumerator < denominator)
        {
            return false;
        }
        var sNumerator = startOffset.PerpDot(direction);
        if (denominator > 0.0)
        {
            if (sNumerator < 0.0 || sNumerator > denominator)
            {
                return false;
            }
        }
        else if (sNumerator > 0.0 || sNumerator < denominator)
        {
            return false;
        }
        r = rNumerator / denominator;
        s = sNumerator / denominator;
        return true;
    }

    public static explicit operator Line(Segment segment)
    {
        return new(segment._start, segment._end);
    }

    /// <summary>
    /// Uses homogeneous coordinates: the cross product of (x1, y1, 1) and (x2, y2, 1) gives (a, b,
    /// c) with a·x + b·y + c = 0 through both endpoints; (0,0) and (1,1) give (-1, 1, 0), the line
    /// y = x.
    /// </summary>
    public Vector3D ToVector3D()
    {
        var vecStart  = new Vector3D(_start.X, _start.Y, 1);
        var vecEnd    = new Vector3D(_end.X, _end.Y, 1);
        return Vector3D.CrossProduct(vecStart, vecEnd);
    }
}
