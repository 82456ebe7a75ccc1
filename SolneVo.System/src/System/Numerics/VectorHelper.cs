/*
 * Extension methods for System.Numerics vectors and matrices. They test points against an
 * origin-centred box and convert to and from the WPF Point, Vector, Size and Matrix types. They
 * also take the min or max component, read axis rows, rotation and scale from matrices, and apply
 * scale, rotate and translate transforms. Every composite Transform applies Scale, then Rotate,
 * then Translate, in that order. Array overloads write into a freshly allocated array and leave
 * the input untouched. The class has no fields, so no state is shared between calls.
 */
using System.Runtime.CompilerServices;

namespace System.Numerics
{
	public static class VectorHelper
	{
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool InBounds(this Vector2 point, Vector2 bounds)
		{
			// bounds holds half-extents, so the box runs from -bounds to +bounds inclusive. With
			// bounds (2,1), the point (2,-1) is inside and (2.1,0) is outside. A negative
			// component makes its range empty, and a NaN coordinate fails every comparison, so
			// both give false.
			return point.X >= -bounds.X && point.X <= bounds.X && point.Y >= -bounds.Y && point.Y <= bounds.Y;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static bool InBounds(this Vector3 point, Vector3 bounds)
		{
			// Same inclusive symmetric test as the 2D overload, with Z checked as well.
			return point.X >= -bounds.X && point.X <= bounds.X && point.Y >= -bounds.Y && point.Y <= bounds.Y && point.Z >= -bounds.Z && point.Z <= bounds.Z;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Matrix3x2 AsMatrix3x2(this System.Windows.Media.Matrix value)
		{
			// WPF Matrix and Matrix3x2 both use row vectors with the translation in the third row,
			// so the six values map one to one. OffsetX and OffsetY become M31 and M32. Narrowing
			// from double to float can lose precision.
			Matrix3x2 result;

			result.M11 = (float) value.M11;
			result.M12 = (float) value.M12;
			result.M21 = (float) value.M21;
			result.M22 = (float) value.M22;
			result.M31 = (float) value.OffsetX;
			result.M32 = (float) value.OffsetY;

			return result;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static System.Windows.Media.Matrix AsMatrix(this Matrix3x2 value)
		{
			// Widening from float to double is exact, so Matrix3x2 to Matrix and back returns the
			// same values. Matrix to Matrix3x2 and back may not.
			return new System.Windows.Media.Matrix(value.M11, value.M12, value.M21, value.M22, value.M31, value.M32);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 AsVector2(this System.Windows.Point value)
		{
			// Point, Vector and Size all store doubles, so these conversions narrow to float.
			return new Vector2((float) value.X, (float) value.Y);
		}
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 AsVector2(this System.Windows.Vector value)
		{
			return new Vector2((float) value.X, (float) value.Y);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 AsVector2(this System.Windows.Size value)
		{
			// Width maps to X and Height to Y.
			return new Vector2((float) value.Width, (float) value.Height);
		}
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static System.Windows.Point AsPoint(this Vector2 value)
		{
			return new System.Windows.Point(value.X, value.Y);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static System.Windows.Vector AsVector(this Vector2 value)
		{
			return new System.Windows.Vector(value.X, value.Y);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static System.Windows.Size AsSize(this Vector2 value)
		{
			// WPF Size rejects negative dimensions with an ArgumentException, so a vector with a
			// negative component cannot be converted.
			return new System.Windows.Size(value.X, value.Y);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static float Min(this Vector2 value) => Math.Min(value.X, value.Y);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static float Min(this Vector3 value) => Math.Min(value.X, Math.Min(value.Y, value.Z));

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static float Min(this Vector4 value) => Math.Min(Math.Min(value.X, value.Y), Math.Min(value.Z, value.W));

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static float Max(this Vector2 value) => Math.Max(value.X, value.Y);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static float Max(this Vector3 value) => Math.Max(value.X, Math.Max(value.Y, value.Z));
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static float Max(this Vector4 value) => Math.Max(Math.Max(value.X, value.Y), Math.Max(value.Z, value.W));

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 XAxis(this Matrix3x2 matrix) => new Vector2(matrix.M11, matrix.M12);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 YAxis(this Matrix3x2 matrix) => new Vector2(matrix.M21, matrix.M22);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 XAxis(this Matrix4x4 matrix) => new Vector3(matrix.M11, matrix.M12, matrix.M13);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 YAxis(this Matrix4x4 matrix) => new Vector3(matrix.M21, matrix.M22, matrix.M23);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 ZAxis(this Matrix4x4 matrix) => new Vector3(matrix.M31, matrix.M32, matrix.M33);

		public static Matrix3x2 Rotation(this Matrix3x2 matrix)
		{
			// Normalizing strips the scale from each axis row. A zero-length axis divides zero by
			// zero and yields NaN components. Each axis is normalized on its own and not made
			// perpendicular to the other, so a sheared input stays sheared.
			var xAxis = Vector2.Normalize(XAxis(matrix));
			var yAxis = Vector2.Normalize(YAxis(matrix));
			
			// Starting from Identity leaves M31 and M32 at zero, so the translation is dropped.
			var result = Matrix3x2.Identity;
			
			result.M11 = xAxis.X; result.M12 = xAxis.Y;
			result.M21 = yAxis.X; result.M22 = yAxis.Y;
			
			return result;
		}
		
		public static Matrix4x4 Rotation(this Matrix4x4 matrix)
		{
			var xAxis = Vector3.Normalize(XAxis(matrix));
			var yAxis = Vector3.Normalize(YAxis(matrix));
			var zAxis = Vector3.Normalize(ZAxis(matrix));
			
			// Identity keeps the fourth row and column as (0,0,0,1), so translation and any
			// projection terms are discarded.
			var result = Matrix4x4.Identity;

			result.M11 = xAxis.X; result.M12 = xAxis.Y; result.M13 = xAxis.Z;
			result.M21 = yAxis.X; result.M22 = yAxis.Y; result.M23 = yAxis.Z;
			result.M31 = zAxis.X; result.M32 = zAxis.Y; result.M33 = zAxis.Z;

			return result;
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Scale(this Matrix3x2 matrix)
		{
			// Each scale component is the length of the matching axis row. For CreateScale(2,3)
			// followed by any rotation, the result is (2,3). Lengths are never negative, so a
			// mirrored axis reports a positive scale.
			return Vector2.SquareRoot(new Vector2(XAxis(matrix).LengthSquared(), YAxis(matrix).LengthSquared()));
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 Scale(this Matrix4x4 matrix)
		{
			return Vector3.SquareRoot(new Vector3(XAxis(matrix).LengthSquared(), YAxis(matrix).LengthSquared(), ZAxis(matrix).LengthSquared()));
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Translate(this Vector2 value, Vector2 translation) => value + translation;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 Translate(this Vector3 value, Vector3 translation) => value + translation;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Scale(this Vector2 value, Vector2 scale) => value * scale;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 Scale(this Vector3 value, Vector3 scale) => value * scale;
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Scale(this Vector2 value, float scale) => value * scale;
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 Scale(this Vector3 value, float scale) => value * scale;

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 RotateDegrees(this Vector2 value, float degrees) => Rotate(value, degrees * 0.017453292f);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Rotate(this Vector2 value, Rotation rotation) => rotation.Rotate(value);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 InverseRotate(this Vector2 value, Rotation rotation) => rotation.InverseRotate(value);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Rotate(this Vector2 value, float radians)
		{
			// This is the standard 2D rotation, counterclockwise when Y points up. Rotating (1,0)
			// by π/2 gives roughly (0,1), since the float cosine is about -4.4e-8 and not exactly
			// zero.
			var cos = (float) Math.Cos(radians);
			var sin = (float) Math.Sin(radians);

			return new Vector2(value.X * cos - value.Y * sin, value.X * sin + value.Y * cos);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Rotate(this Vector2 value, float cos, float sin) => new Vector2(value.X * cos - value.Y * sin, value.X * sin + value.Y * cos);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 Rotate(this Vector3 value, Quaternion rotation) => Vector3.Transform(value, rotation);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 InverseRotate(this Vector3 value, Quaternion rotation)
		{
			// The conjugate equals the inverse only for a unit quaternion. For any other
			// quaternion this does not undo Rotate.
			var temp = Quaternion.Conjugate(rotation);
			return Vector3.Transform(value, temp);
		}

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Transform(this Vector2 value, Vector2 scale, float radians, Vector2 translation) => Translate(Rotate(Scale(value, scale), radians), translation);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Transform(this Vector2 value, float scale, float radians, Vector2 translation) => Translate(Rotate(Scale(value, scale), radians), translation);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Transform(this Vector2 value, Vector2 scale, Rotation rotation, Vector2 translation) => Translate(Rotate(Scale(value, scale), rotation), translation);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 Transform(this Vector2 value, float scale, Rotation rotation, Vector2 translation) => Translate(Rotate(Scale(value, scale), rotation), translation);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 Transform(this Vector3 value, float scale, Quaternion rotation, Vector3 translation) => Translate(Rotate(Scale(value, scale), rotation), translation);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 Transform(this Vector3 value, Vector3 scale, Quaternion rotation, Vector3 translation) => Translate(Rotate(Scale(value, scale), rotation), translation);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 ScaleAdd(this Vector2 value, Vector2 scale, Vector2 translation) => Translate(Scale(value, scale), translation);

		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector2 ScaleAdd(this Vector2 value, float scale, Vector2 translation) => Translate(Scale(value, scale), translation);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 ScaleAdd(this Vector3 value, float scale, Vector3 translation) => Translate(Scale(value, scale), translation);
		
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		public static Vector3 ScaleAdd(this Vector3 value, Vector3 scale, Vector3 translation) => Translate(Scale(value, scale), translation);

		public static Vector2[] Transform(this Vector2[] values, Vector2 scale, float radians, Vector2 translation)
		{
			// Cos and sin are computed once and then shared by every element through the cos/sin
			// overload of Rotate.
			var cos = (float) Math.Cos(radians);
			var sin = (float) Math.Sin(radians);

			// A new array of the same length is returned, so an empty input gives an empty result.
			// A null input fails when Length is read.
			var result = new Vector2[values.Length];

			for(var i = 0; i < values.Length; i++)
				result[i] = Rotate(values[i] * scale, cos, sin) + translation;

			return result;
		}

		public static Vector2[] Transform(this Vector2[] values, float scale, float radians, Vector2 translation)
		{
			var cos = (float) Math.Cos(radians);
			var sin = (float) Math.Sin(radians);

			var result = new Vector2[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = Rotate(values[i] * scale, cos, sin) + translation;

			return result;
		}

		public static Vector2[] Transform(this Vector2[] values, Vector2 scale, Rotation rotation, Vector2 translation)
		{
			// The rotation work is left to the Rotation value for each element, so no trig is
			// hoisted here.
			var result = new Vector2[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = Rotate(values[i] * scale, rotation) + translation;

			return result;
		}

		public static Vector2[] Transform(this Vector2[] values, float scale, Rotation rotation, Vector2 translation)
		{
			var result = new Vector2[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = Rotate(values[i] * scale, rotation) + translation;

			return result;
		}

		public static Vector2[] ScaleTranslate(this Vector2[] values, Vector2 scale, Vector2 translation)
		{
			// Each element becomes value * scale + translation, with scale applied per component.
			var result = new Vector2[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = values[i] * scale + translation;

			return result;
		}

		public static Vector2[] ScaleTranslate(this Vector2[] values, float scale, Vector2 translation)
		{
			var result = new Vector2[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = values[i] * scale + translation;

			return result;
		}

		public static Vector3[] Transform(this Vector3[] values, Vector3 scale, Quaternion rotation, Vector3 translation)
		{
			// Each element is rotated by the quaternion through Vector3.Transform, with scale
			// applied before and translation after.
			var result = new Vector3[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = Rotate(values[i] * scale, rotation) + translation;
			
			return result;
		}

		public static Vector3[] Transform(this Vector3[] values, float scale, Quaternion rotation, Vector3 translation)
		{
			var result = new Vector3[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = Rotate(values[i] * scale, rotation) + translation;
			
			return result;
		}

		public static Vector3[] ScaleTranslate(this Vector3[] values, Vector3 scale, Vector3 translation)
		{
			// This is the 3D counterpart of the 2D ScaleTranslate: a per-component multiply, then
			// an add, into a new array.
			var result = new Vector3[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = values[i] * scale + translation;

			return result;
		}

		public static Vector3[] ScaleTranslate(this Vector3[] values, float scale, Vector3 translation)
		{
			var result = new Vector3[values.Length];

			for (var i = 0; i < values.Length; i++)
				result[i] = values[i] * scale + translation;

			return result;
		}
	}
}
