using System.Globalization;
using System.Diagnostics.CodeAnalysis;

namespace System.Windows;

/// <summary>
/// Defines a floating-point point within a 2D plane.
///
/// Summary:
///
/// PointF represents point in a two-dimensional plane, defined by X and Y floating
/// point coordinates. This structure is blittable, i.e. it represents the same data
/// in the managed environment as it does in unmanaged code.
/// </summary>
/// <seealso cref="Point" />
public struct PointF
{
    /// <summary>
    /// Single-precision coordinates, assigned only by the constructors, so a PointF never changes
    /// after creation. The default value is (0, 0).
    /// </summary>
    private float x;
    /// <summary>
    /// GetHashCode XORs the two coordinate hashes, so (1, 2) and (2, 1) share a hash. Equal points
    /// still always share one.
    /// </summary>
    private float y;

    #region Properties

    /// <summary>
    /// Gets the X coordinate of a PointF.
    /// </summary>
    public float X
    {
        get { return x; }
    }

    /// <summary>
    /// Gets the Y coordinate of a point.
    /// </summary>
    public float Y
    {
        get { return y; }
    }

    #endregion Properties

    #region Constructors

    /// <summary>
    /// A constructor allowing explicit specification of all fields.
    /// </summary>
    /// <param name="x">The X value of this PointF.</param>
    /// <param name="y">The Y value of this PointF.</param>
    public PointF(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// A constructor constructing a PointF from a point.
    /// </summary>
    /// <param name="p">The point to copy coordinates from.</param>
    public PointF(Point p)
    {
        // Narrowing to float rounds to the nearest float. For example, 0.1 is stored as about
        // 0.10000000149, and 16777217 becomes 16777216. Magnitudes beyond the float range become
        // infinity.
        x = (float)p.X;
        y = (float)p.Y;
    }

    #endregion Constructors

    #region Conversion Operators

    /// <summary>
    /// PointF -> VectorF conversion operator
    /// </summary>
    /// <returns>
    /// VectorF
    /// </returns>
    /// <param name="point">
    /// PointF to convert to VectorF
    /// </param>
    public static explicit operator VectorF(PointF point)
    {
        return new(point.x, point.y);
    }

    /// <summary>
    /// PointF -> Vector conversion operator
    /// </summary>
    /// <remarks>
    /// Note that although Vector and PointF are conceptually different, they're
    /// largely interchangeable logically.  Rather than logical purity, we
    /// choose convenience.
    /// </remarks>
    /// <returns>
    /// Vector
    /// </returns>
    /// <param name="point">
    /// PointF to convert to Vector
    /// </param>
    public static explicit operator Vector(PointF point)
    {
        // Widening float to double is exact, so PointF to Point and back gives the same point.
        // Point to PointF and back may not.
        return new(point.x, point.y);
    }

    /// <summary>
    /// PointF -> Point conversion operator
    /// </summary>
    /// <returns>
    /// Point
    /// </returns>
    /// <param name="point">
    /// PointF to convert to Point
    /// </param>
    public static explicit operator Point(PointF point)
    {
        return new(point.x, point.y);
    }

    #endregion Conversion Operators

    #region Operators

    /// <summary>
    /// Compares two Point instances for exact inequality.
    /// Note that float values can acquire error when operated upon, such that
    /// an exact comparison might fail when two values are conceptually equal.
    /// </summary>
    /// <param name="left">The first Point to compare.</param>
    /// <param name="right">The second Point to compare.</param>
    /// <returns>
    /// True if the two points are not exactly equal, false otherwise.
    /// </returns>
    public static bool operator !=(PointF left, PointF right)
    {
        // This is the exact negation of ==, so a NaN coordinate makes it true.
        return left.X != right.X || !(left.Y == right.Y);
    }

    /// <summary>
    /// Compares two Point instances for exact equality.
    /// Note that float values can acquire error when operated upon, such that
    /// an exact comparison might fail when two values are conceptually equal.
    /// </summary>
    /// <param name="left">The first Point to compare.</param>
    /// <param name="right">The second Point to compare.</param>
    /// <returns>
    /// True if the two points are exactly equal, false otherwise.
    /// </returns>
    public static bool operator ==(PointF left, PointF right)
    {
        // A NaN coordinate makes a point unequal even to itself, and Equals agrees because it uses
        // this operator. 0 and -0 compare equal.
        return left.X == right.X && left.Y == right.Y;
    }

    /// <summary>
    /// Offsets a PointF by a VectorF.
    /// </summary>
    /// <param name="pt"> The PointF to offset.</param>
    /// <param name="offset"> The VectorF to add.</param>
    public static PointF operator +(PointF pt, VectorF offset)
    {
        // Float addition, rounded to float precision.
        return new(pt.X + offset.X, pt.Y + offset.Y);
    }

    /// <summary>
    /// Subtract - Subtract one PointF from another and produce a VectorF as a result
    /// </summary>
    /// <returns>
    /// VectorF representing the Vector required to go from p2 to p1.  It is always true that
    /// point2 + VectorF = point1.
    /// </returns>
    /// <param name="point1">
    /// The first PointF to subtract
    /// </param>
    /// <param name="point2">
    /// The second PointF
    /// </param>
    public static VectorF operator -(PointF point1, PointF point2)
    {
        return new(point1.x - point2.x, point1.y - point2.y);
    }

    /// <summary>
    /// Subtract - Subtract a VectorF from a PointF and produce a PointF as a result
    /// </summary>
    /// <returns>
    /// PointF offset by the negated VectorF.
    /// </returns>
    /// <param name="point">
    /// The PointF to subtract from
    /// </param>
    /// <param name="vector">
    /// The VectorF to subtract
    /// </param>
    public static PointF operator -(PointF point, VectorF vector)
    {
        return new(point.x - vector.X, point.y - vector.Y);
    }

    #endregion Operators

    #region Public Methods

    /// <summary>
    /// Compares two points for equality. Please see notes on == .
    /// </summary>
    /// <returns> Returns true if the points are the same. </returns>
    /// <param name="obj"> The object to compare to this PointF. </param>
    public override bool Equals([NotNullWhen(true)] object? obj)
        => obj is PointF && (PointF)obj == this;

    /// <summary>
    /// Get a hash code for this point.
    /// </summary>
    /// <returns>
    /// int - the hash code for this point.
    /// </returns>
    public override int GetHashCode()
    {
        // Perform field-by-field XOR of HashCodes
        return x.GetHashCode() ^
                y.GetHashCode();
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    /// <returns>
    /// A string representation of this object.
    /// </returns>
    public override string ToString()
       => string.Format(CultureInfo.CurrentCulture, "(X={0}, Y={1})", x, y);

    #endregion Public Methods
}
