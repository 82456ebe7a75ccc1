/*
 * Pairs two booleans so that per-component results can be combined with &, |, ^ and !, then
 * reduced to one bool with Any or All. False is the default value with both components clear, and
 * True sets both components.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace System.Numerics;

public struct Vector2Bool : IEquatable<Vector2Bool>
{
	public bool X;

	public bool Y;

	public Vector2Bool(bool x, bool y)
	{
		X = x;
		Y = y;
	}

	public static Vector2Bool False => default(Vector2Bool);

	public static Vector2Bool True => new Vector2Bool(x: true, y: true);

	/// <summary>
	/// Sums the component hashes, so (true, false) and (false, true) hash alike, although Equals
	/// still tells them apart.
	/// </summary>
	public override int GetHashCode()
	{
		return X.GetHashCode() + Y.GetHashCode();
	}

	public static bool operator ==(Vector2Bool value1, Vector2Bool value2)
	{
		if (value1.X == value2.X)
		{
			return value1.Y == value2.Y;
		}
		return false;
	}

	public static bool operator !=(Vector2Bool value1, Vector2Bool value2)
	{
		return !(value1 == value2);
	}

	public bool Equals(Vector2Bool other)
	{
		if (X == other.X)
		{
			return Y == other.Y;
		}
		return false;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public override bool Equals(object obj)
	{
		if (!(obj is Vector2Bool))
		{
			return false;
		}
		return Equals((Vector2Bool)obj);
	}

	/// <summary>
	/// Puts the current culture's number group separator between the components, so en-US prints
	/// &lt;True,False&gt;.
	/// </summary>
	public override string ToString()
	{
		return $"<{X}{NumberFormatInfo.GetInstance(CultureInfo.CurrentCulture).NumberGroupSeparator}{Y}>";
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector2Bool operator &(Vector2Bool left, Vector2Bool right)
	{
		return new Vector2Bool(left.X && right.X, left.Y && right.Y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector2Bool operator |(Vector2Bool left, Vector2Bool right)
	{
		return new Vector2Bool(left.X || right.X, left.Y || right.Y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector2Bool operator ^(Vector2Bool left, Vector2Bool right)
	{
		return new Vector2Bool(left.X ^ right.X, left.Y ^ right.Y);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector2Bool operator !(Vector2Bool value)
	{
		return new Vector2Bool(!value.X, !value.Y);
	}

	/// <summary>
	/// For (false, true), Any returns true and All returns false.
	/// </summary>
	public bool Any()
	{
		if (!X)
		{
			return Y;
		}
		return true;
	}

	public bool All()
	{
		if (X)
		{
			return Y;
		}
		return false;
	}
}
