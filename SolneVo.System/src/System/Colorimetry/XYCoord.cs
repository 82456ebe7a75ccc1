/*
 * Holds a double pair used as a chromaticity coordinate and as a plain 2D vector. Five fixed
 * reference pairs are set once by the static constructor and exposed through read-only properties.
 * FromXYZ projects a Point3D onto the pair by dividing by the component sum, and ToXYZ goes back
 * to a Point3D with Y fixed at 1. Parse and ConvertToString read and write the two numbers through
 * TokenizerHelper2.
 */
using System.Globalization;
using System.Windows.Media.Media3D;

namespace System.Colorimetry;

public struct XYCoord : IFormattable
{
	private static readonly XYCoord stdA;

	private static readonly XYCoord d50;

	private static readonly XYCoord d55;

	private static readonly XYCoord d65;

	private static readonly XYCoord d75;

	public static XYCoord StdA
	{
		get
		{
			return stdA;
		}
	}

	public static XYCoord D50
	{
		get
		{
			return d50;
		}
	}

	public static XYCoord D55
	{
		get
		{
			return d55;
		}
	}

	public static XYCoord D65
	{
		get
		{
			return d65;
		}
	}

	public static XYCoord D75
	{
		get
		{
			return d75;
		}
	}

	internal double _x;

	internal double _y;

	public double X
	{
		get
		{
			return _x;
		}
		set
		{
			_x = value;
		}
	}

	public double Y
	{
		get
		{
			return _y;
		}
		set
		{
			_y = value;
		}
	}

	/// <summary>
	/// Uses exact double comparison, so a NaN component makes two identical values unequal here,
	/// while the static Equals uses double.Equals and treats NaN as equal to NaN.
	/// </summary>
	public static bool operator ==(XYCoord vector1, XYCoord vector2)
	{
		if (vector1.X == vector2.X)
		{
			return vector1.Y == vector2.Y;
		}
		return false;
	}

	public static bool operator !=(XYCoord vector1, XYCoord vector2)
	{
		return !(vector1 == vector2);
	}

	public static bool Equals(XYCoord vector1, XYCoord vector2)
	{
		if (vector1.X.Equals(vector2.X))
		{
			return vector1.Y.Equals(vector2.Y);
		}
		return false;
	}

	public override bool Equals(object o)
	{
		if (o == null || !(o is XYCoord))
		{
			return false;
		}
		return Equals((XYCoord)o);
	}

	public bool Equals(XYCoord value)
	{
		return Equals(this, value);
	}

	/// <summary>
	/// XORs the component hashes, so swapped pairs such as (0.3, 0.4) and (0.4, 0.3) give the same
	/// hash.
	/// </summary>
	public override int GetHashCode()
	{
		return X.GetHashCode() ^ Y.GetHashCode();
	}

	public static XYCoord Parse(string source)
	{
		TokenizerHelper2 tokenizerHelper2 = new TokenizerHelper2(source, CultureInfo.InvariantCulture);
		string s = tokenizerHelper2.NextTokenRequired();
		XYCoord result = new XYCoord(Convert.ToDouble(s, CultureInfo.InvariantCulture), Convert.ToDouble(tokenizerHelper2.NextTokenRequired(), CultureInfo.InvariantCulture));
		tokenizerHelper2.LastTokenRequired();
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

	/// <summary>
	/// Argument 0 is the separator, placed between x and y, and both numbers get the same format.
	/// With format "F2" and ',' as separator, (0.3127, 0.329) prints as "0.31,0.33".
	/// </summary>
	internal string ConvertToString(string format, IFormatProvider provider)
	{
		char numericListSeparator = TokenizerHelper2.GetNumericListSeparator(provider);
		return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}", numericListSeparator, _x, _y);
	}

	public XYCoord(double x, double y)
	{
		_x = x;
		_y = y;
	}

	public static double DotProduct(XYCoord vector1, XYCoord vector2)
	{
		return vector1._x * vector2._x + vector1._y * vector2._y;
	}

	public static XYCoord operator -(XYCoord vector)
	{
		return new XYCoord(0.0 - vector._x, 0.0 - vector._y);
	}

	public void Negate()
	{
		_x = 0.0 - _x;
		_y = 0.0 - _y;
	}

	public static XYCoord operator +(XYCoord vector1, XYCoord vector2)
	{
		return new XYCoord(vector1._x + vector2._x, vector1._y + vector2._y);
	}

	public static XYCoord Add(XYCoord vector1, XYCoord vector2)
	{
		return new XYCoord(vector1._x + vector2._x, vector1._y + vector2._y);
	}

	public static XYCoord operator -(XYCoord vector1, XYCoord vector2)
	{
		return new XYCoord(vector1._x - vector2._x, vector1._y - vector2._y);
	}

	public static XYCoord Subtract(XYCoord vector1, XYCoord vector2)
	{
		return new XYCoord(vector1._x - vector2._x, vector1._y - vector2._y);
	}

	public static XYCoord operator *(XYCoord vector, double scalar)
	{
		return new XYCoord(vector._x * scalar, vector._y * scalar);
	}

	public static XYCoord Multiply(XYCoord vector, double scalar)
	{
		return new XYCoord(vector._x * scalar, vector._y * scalar);
	}

	public static XYCoord operator *(double scalar, XYCoord vector)
	{
		return new XYCoord(vector._x * scalar, vector._y * scalar);
	}

	public static XYCoord Multiply(double scalar, XYCoord vector)
	{
		return new XYCoord(vector._x * scalar, vector._y * scalar);
	}

	public static XYCoord operator /(XYCoord vector, double scalar)
	{
		return vector * (1.0 / scalar);
	}

	public static XYCoord Divide(XYCoord vector, double scalar)
	{
		return vector * (1.0 / scalar);
	}

	public static double operator *(XYCoord vector1, XYCoord vector2)
	{
		return vector1._x * vector2._x + vector1._y * vector2._y;
	}

	public static double Multiply(XYCoord vector1, XYCoord vector2)
	{
		return vector1._x * vector2._x + vector1._y * vector2._y;
	}

	/// <summary>
	/// Divides by X+Y+Z, so (0.5, 1.0, 0.5) has sum 2 and becomes (0.25, 0.5). A zero, negative or
	/// NaN sum fails the test and returns D50 instead of dividing.
	/// </summary>
	public static XYCoord FromXYZ(Point3D coord)
	{
		double sum = coord.X + coord.Y + coord.Z;
		if (sum > 0.0)
		{
			return new XYCoord(coord.X / sum, coord.Y / sum);
		}
		return D50;
	}

	/// <summary>
	/// Inverse of FromXYZ up to scale, with Y fixed at 1, so (0.25, 0.5) becomes (0.5, 1, 0.5).
	/// </summary>
	public Point3D ToXYZ()
	{
		XYCoord clamped = this;
		// Clamp is given the bounds 1E-06 and 0.999999 for each coordinate, which keeps y away
		// from zero for the divisions below.
		clamped.X = clamped.X.Clamp(1E-06, 0.999999);
		clamped.Y = clamped.Y.Clamp(1E-06, 0.999999);
		// Scales both coordinates by one factor so their sum becomes 0.999999, which keeps the
		// ratio of x to y and leaves Z = (1 - x - y) / y positive. For (0.7, 0.5) the factor is
		// 0.999999 / 1.2, about 0.8333, giving roughly (0.5833, 0.4167).
		if (clamped.X + clamped.Y > 0.999999)
		{
			double scale = 0.999999 / (clamped.X + clamped.Y);
			clamped.X *= scale;
			clamped.Y *= scale;
		}
		return new Point3D(clamped.X / clamped.Y, 1.0, (1.0 - clamped.X - clamped.Y) / clamped.Y);
	}

	public static XYCoord PCStoXY
	{
		get
		{
			return D50;
		}
	}

	public static Point3D PCStoXYZ
	{
		get
		{
			return D50.ToXYZ();
		}
	}

	static XYCoord()
	{
		stdA = new XYCoord(0.4476, 0.4074);
		d50 = new XYCoord(0.3457, 0.3585);
		d55 = new XYCoord(0.3324, 0.3474);
		d65 = new XYCoord(0.3127, 0.329);
		d75 = new XYCoord(0.299, 0.3149);
	}
}
