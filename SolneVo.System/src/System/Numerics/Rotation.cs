/*
 * Stores a 2D rotation as its cosine C and sine S rather than as an angle, so composing and
 * applying rotations needs only multiplies and adds. Multiply combines two rotations through the
 * angle-sum identities, and Negate flips the sine to give the opposite rotation. Rotate applies
 * the rotation matrix to a Vector2 and InverseRotate applies its transpose. The implicit Matrix3x2
 * conversion and CreateFromRotationMatrix move between the two forms.
 */
namespace System.Numerics;

public struct Rotation : IEquatable<Rotation>
{
	private static readonly Rotation identity;

	public float S;

	public float C;

	private Rotation(float cos, float sin)
	{
		C = cos;
		S = sin;
	}

	public Rotation(float radians)
	{
		C = (float)Math.Cos(radians);
		S = (float)Math.Sin(radians);
	}

	public static Rotation Identity => identity;

	/// <summary>
	/// Uses exact float comparison. default(Rotation) has C = 0, which is not the identity, so the
	/// identity field is built as (1, 0).
	/// </summary>
	public bool IsIdentity => S == 0f && C == 1f;

	public static Rotation FromDegrees(float degrees)
	{
		return new Rotation(degrees * ((float)Math.PI / 180f));
	}

	public static Rotation FromRadians(float radians)
	{
		return new Rotation(radians);
	}

	public static Rotation CreateFromRotationMatrix(Matrix3x2 matrix)
	{
		// Reads only M11 and M12, so it restores C and S from a matrix made by the implicit
		// conversion.
		Rotation result = default(Rotation);
		result.C = matrix.M11;
		result.S = matrix.M12;
		return result;
	}

	public static Rotation Multiply(Rotation matrix1, Rotation matrix2)
	{
		Rotation result = default(Rotation);
		// Adds the two angles: 30° composed with 60° gives C = cos30·cos60 − sin30·sin60, about 0,
		// and S about 1, which is 90°.
		result.C = matrix1.C * matrix2.C - matrix1.S * matrix2.S;
		result.S = matrix1.C * matrix2.S + matrix1.S * matrix2.C;
		return result;
	}

	public static Rotation Negate(Rotation value)
	{
		Rotation result = default(Rotation);
		result.C = value.C;
		result.S = 0f - value.S;
		return result;
	}

	public Vector2 Rotate(Vector2 value)
	{
		return new Vector2(value.X * C - value.Y * S, value.X * S + value.Y * C);
	}

	public Vector2 InverseRotate(Vector2 value)
	{
		return new Vector2(value.X * C + value.Y * S, value.Y * C - value.X * S);
	}

	public static implicit operator Matrix3x2(Rotation rotation)
	{
		return new Matrix3x2(rotation.C, rotation.S, 0f - rotation.S, rotation.C, 0f, 0f);
	}

	public float Angle()
	{
		return (float)Math.Atan2(S, C);
	}

	public float AngleDegrees()
	{
		return (float)(Math.Atan2(S, C) * 180.0 / Math.PI);
	}

	public Vector2 XAxis()
	{
		return new Vector2(C, S);
	}

	public Vector2 YAxis()
	{
		return new Vector2(0f - S, C);
	}

	public static bool operator ==(Rotation value1, Rotation value2)
	{
		if (value1.C == value2.C)
		{
			return value1.S == value2.S;
		}
		return false;
	}

	public static bool operator !=(Rotation value1, Rotation value2)
	{
		if (value1.C == value2.C)
		{
			return value1.S != value2.S;
		}
		return true;
	}

	public bool Equals(Rotation other)
	{
		return C == other.C && S == other.S;
	}

	public override bool Equals(object obj)
	{
		return obj is Rotation && Equals((Rotation)obj);
	}

	public override string ToString()
	{
		return $"{{C:{C} S:{S} Radians:{Angle()} Degrees:{Angle() * 180.0 / Math.PI}}}";
	}

	public override int GetHashCode()
	{
		return C.GetHashCode() + S.GetHashCode();
	}

	static Rotation()
	{
		identity = new Rotation(1f, 0f);
	}
}
