/*
 * Holds three booleans combined per component by &, |, ^ and !, and reduced to a single bool by
 * Any (at least one component set) or All (every component set). False is the default value with
 * all components clear.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace System.Numerics;

public struct Vector3Bool : IEquatable<Vector3Bool>
{
	public bool X;

	public bool Y;

	public bool Z;

	public Vector3Bool(bool x, bool y, bool z)
	{
		X = x;
		Y = y;
		Z = z;
	}

	public static Vector3Bool False => default(Vector3Bool);

	public static Vector3Bool True => new Vector3Bool(x: true, y: true, z: true);

	/// <summary>
	/// Sums the three component hashes, so any two values with the same count of true components
	/// hash alike, for example (true, false, false) and (false, false, true).
	/// </summary>
	public override int GetHashCode()
	{
		return X.GetHashCode() + Y.GetHashCode() + Z.GetHashCode();
	}

	public static bool operator ==(Vector3Bool value1, Vector3Bool value2)
	{
		if (value1.X == value2.X && value1.Y == value2.Y)
		{
			return value1.Z == value2.Z;
		}
		return false;
	}

	public static bool operator !=(Vector3Bool value1, Vector3Bool value2)
	{
		return !(value1 == value2);
	}

	public bool Equals(Vector3Bool other)
	{
		if (X == other.X && Y == other.Y)
		{
			return Z == other.Z;
		}
		return false;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public override bool Equals(object obj)
	{
		if (!(obj is Vector3Bool))
		{
			return false;
		}
		return Equals((Vector3Bool)obj);
	}

	public override string ToString()
	{
		// Reads the current culture's number group separator twice, once before Y and once before
		// Z, so en-US prints <True,False,True>.
		return $"<{X}{NumberFormatInfo.GetInstance(CultureInfo.CurrentCulture).NumberGroupSeparator}{Y}{NumberFormatInfo.GetInstance(CultureInfo.CurrentCulture).NumberGroupSeparator}{Z}>";
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector3Bool operator &(Vector3Bool left, Vector3Bool right)
	{
		return new Vector3Bool(left.X && right.X, left.Y && right.Y, left.Z && right.Z);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector3Bool operator |(Vector3Bool left, Vector3Bool right)
	{
		return new Vector3Bool(left.X || right.X, left.Y || right.Y, left.Z || right.Z);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector3Bool operator ^(Vector3Bool left, Vector3Bool right)
	{
		return new Vector3Bool(left.X ^ right.X, left.Y ^ right.Y, left.Z ^ right.Z);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static Vector3Bool operator !(Vector3Bool value)
	{
		return new Vector3Bool(!value.X, !value.Y, !value.Z);
	}

	/// <summary>
	/// Returns true as soon as X or Y is set, and otherwise falls back to Z.
	/// </summary>
	public bool Any()
	{
		if (!X && !Y)
		{
			return Z;
		}
		return true;
	}

	/// <summary>
	/// Returns false as soon as X or Y is clear, and otherwise falls back to Z.
	/// </summary>
	public bool All()
	{
		if (X && Y)
		{
			return Z;
		}
		return false;
	}
}
