namespace System.Numerics;

/// <summary>
/// Component-wise comparisons of System.Numerics vectors giving Vector2Bool/Vector3Bool masks, and
/// selection by mask.
/// </summary>
public static class VectorBoolExtensions
{
	public static Vector2Bool LessThan(this Vector2 left, Vector2 right) => new Vector2Bool(left.X < right.X, left.Y < right.Y);

	public static Vector3Bool LessThan(this Vector3 left, Vector3 right) => new Vector3Bool(left.X < right.X, left.Y < right.Y, left.Z < right.Z);

	public static Vector2Bool GreaterThan(this Vector2 left, Vector2 right) => new Vector2Bool(left.X > right.X, left.Y > right.Y);

	public static Vector3Bool GreaterThan(this Vector3 left, Vector3 right) => new Vector3Bool(left.X > right.X, left.Y > right.Y, left.Z > right.Z);

	/// <summary>
	/// True when any component of left is greater than the same component of right.
	/// </summary>
	public static bool GreaterThanAny(this Vector2 left, Vector2 right) => GreaterThan(left, right).Any();

	public static bool GreaterThanAny(this Vector3 left, Vector3 right) => GreaterThan(left, right).Any();

	/// <summary>
	/// Takes each component from value where the mask is set and keeps the one of vector
	/// elsewhere.
	/// </summary>
	public static Vector2 Select(this Vector2 vector, Vector2 value, Vector2Bool mask) =>
		new Vector2(mask.X ? value.X : vector.X, mask.Y ? value.Y : vector.Y);

	public static Vector3 Select(this Vector3 vector, Vector3 value, Vector3Bool mask) =>
		new Vector3(mask.X ? value.X : vector.X, mask.Y ? value.Y : vector.Y, mask.Z ? value.Z : vector.Z);
}
