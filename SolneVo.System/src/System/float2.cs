using System;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace System
{
	/// <summary>
	/// Float2: a 2-component float vector/point/normal/colour struct with float components, suitable for graphics programming
	/// </summary>
	public struct float2 : IFormattable
	{
		/// <summary>
		/// Plain mutable fields; there is no normalisation or validation.
		/// </summary>
		internal float _x;

		internal float _y;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="x">Initial value for the x component.</param>
		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public float2(float x)
		{
			// Puts the single value in both components, so float2(3) is (3, 3).
			_x = x;
			_y = x;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="x">Initial value for the x component.</param>
		/// <param name="y">Initial value for the y component.</param>
		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public float2(float x, float y)
		{
			_x = x;
			_y = y;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="xy">A vector containing the values with which to initialize the x and y
		/// components.</param>
		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public float2(float2 xy)
		{
			_x = xy._x;
			_y = xy._y;
		}

		/// <summary>
		/// Gets or sets the x component of the vector.
		/// </summary>
		public float X
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get
			{
				return _x;
			}
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set
			{
				_x = value;
			}
		}

		/// <summary>
		/// Gets or sets the y component of the vector.
		/// </summary>
		public float Y
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get
			{
				return _y;
			}
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set
			{
				_y = value;
			}
		}

		/// <summary>
		/// Gets a new float2 vector with the same values as the current vector's XX components.
		/// </summary>
		/// <returns>The requested vector.</returns>
		public float2 XX
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get
			{
				return new float2(_x, _x);
			}
		}

		/// <summary>
		/// Gets a new float2 vector with the same values as the current vector's XY components.
		/// </summary>
		/// <returns>The requested vector.</returns>
		public float2 XY
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get
			{
				return new float2(_x, _y);
			}
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set
			{
				_x = value._x;
				_y = value._y;
			}
		}

		/// <summary>
		/// Gets a new float2 vector with the same values as the current vector's YX components.
		/// </summary>
		/// <returns>The requested vector.</returns>
		public float2 YX
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get
			{
				return new float2(_y, _x);
			}
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set
			{
				// Assigning YX swaps: setting YX to (1, 2) gives X = 2, Y = 1.
				_y = value._x;
				_x = value._y;
			}
		}

		/// <summary>
		/// Gets a new float2 vector with the same values as the current vector's YY components.
		/// </summary>
		/// <returns>The requested vector.</returns>
		public float2 YY
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get
			{
				return new float2(_y, _y);
			}
		}

		/// <summary>
		/// Unary plus: returns a copy of the vector.
		/// </summary>
		/// <param name="vector">The vector to be unary plussed.</param>
		/// <returns>A copy of the vector.</returns>
		public static float2 operator +(float2 vector)
		{
			return new float2(vector._x, vector._y);
		}

		/// <summary>
		/// Returns a float2 containing the negation of the specified float2.
		/// </summary>
		/// <param name="vector">The float2 to be negated.</param>
		/// <returns>The negated vector.</returns>
		public static float2 operator -(float2 vector)
		{
			return new float2(-vector._x, -vector._y);
		}

		/// <summary>
		/// Performs vector addition on two float2 vectors.
		/// </summary>
		/// <param name="vector1">The first vector to add.</param>
		/// <param name="vector2">The second vector to add.</param>
		/// <returns>The result of the vector addition.</returns>
		public static float2 operator +(float2 vector1, float2 vector2)
		{
			return new float2(vector1._x + vector2._x, vector1._y + vector2._y);
		}

		/// <summary>
		/// Performs vector subtraction from one float2 to another.
		/// </summary>
		/// <param name="vector1">The vector from which to subtract.</param>
		/// <param name="vector2">The vector to subtract from the first.</param>
		/// <returns>The result of the vector subtraction.</returns>
		public static float2 operator -(float2 vector1, float2 vector2)
		{
			return new float2(vector1._x - vector2._x, vector1._y - vector2._y);
		}

		/// <summary>
		/// Performs component-wise multiplication on two float2 vectors.
		/// </summary>
		/// <param name="vector1">The first vector to multiply.</param>
		/// <param name="vector2">The second vector to multiply.</param>
		/// <returns>The result of the vector multiplication.</returns>
		public static float2 operator *(float2 vector1, float2 vector2)
		{
			return new float2(vector1._x * vector2._x, vector1._y * vector2._y);
		}

		/// <summary>
		/// Performs component-wise division between two float2 vectors.
		/// </summary>
		/// <param name="vector1">The vector which will be divided.</param>
		/// <param name="vector2">The vector which will be doing to division.</param>
		/// <returns>The result of the vector division.</returns>
		public static float2 operator /(float2 vector1, float2 vector2)
		{
			return new float2(vector1._x / vector2._x, vector1._y / vector2._y);
		}

		/// <summary>
		/// Performs vector addition on a float2 vector and a scalar (every component).
		/// </summary>
		/// <param name="vector">The first vector to add.</param>
		/// <param name="scalar">The second vector to add.</param>
		/// <returns>The result of the vector addition.</returns>
		public static float2 operator +(float2 vector, float scalar)
		{
			return new float2(vector._x + scalar, vector._y + scalar);
		}

		/// <summary>
		/// Performs component subtraction of a scalar from every component from a float2 vector.
		/// </summary>
		/// <param name="vector">The vector whose components will be subtracted from.</param>
		/// <param name="scalar">The scalar to subtract from every component of the vector.</param>
		/// <returns>The result of the vector subtraction.</returns>
		public static float2 operator -(float2 vector, float scalar)
		{
			return new float2(vector._x - scalar, vector._y - scalar);
		}

		/// <summary>
		/// Performs component multiplication of a vector's components with a scalar.
		/// </summary>
		/// <param name="vector">The vector whose components will be multipled.</param>
		/// <param name="scalar">The scalar with which to multiply each of the vector's component.s.</param>
		/// <returns>The result of the vector multiplication.</returns>
		public static float2 operator *(float2 vector, float scalar)
		{
			return new float2(vector._x * scalar, vector._y * scalar);
		}

		/// <summary>
		/// Performs component division of a vector's components by a scalar.
		/// </summary>
		/// <param name="vector">The vector whose components will be divided.</param>
		/// <param name="scalar">The scalar by which the vector's components will be divided.</param>
		/// <returns>The result of the vector division.</returns>
		public static float2 operator /(float2 vector, float scalar)
		{
			return new float2(vector._x / scalar, vector._y / scalar);
		}

		/// <summary>
		/// Performs vector addition on a scalar and a float2 vector (every component).
		/// </summary>
		/// <param name="vector">The vector to perform the addition with.</param>
		/// <param name="scalar">The scalar to perform the addition with.</param>
		/// <returns>The result of the vector addition.</returns>
		public static float2 operator +(float scalar, float2 vector)
		{
			return new float2(scalar + vector._x, scalar + vector._y);
		}

		/// <summary>
		/// Performs scalar subtraction on a float2 vector (every vector's component with the scalar).
		/// </summary>
		/// <param name="scalar">The scalar to perform the subtraction with.</param>
		/// <param name="vector">The vector to perform the subtraction with.</param>
		/// <returns>The result of the vector subtraction.</returns>
		public static float2 operator -(float scalar, float2 vector)
		{
			return new float2(scalar - vector._x, scalar - vector._y);
		}

		/// <summary>
		/// Performs scalar multipication on a float2 vector.
		/// </summary>
		/// <param name="vector">The vector to perform the multiplication with.</param>
		/// <param name="scalar">The scalar to perform the multiplication with.</param>
		/// <returns>The result of the vector multiplication.</returns>
		public static float2 operator *(float scalar, float2 vector)
		{
			return new float2(scalar * vector._x, scalar * vector._y);
		}

		/// <summary>
		/// Divides a scalar by every component of a vector.
		/// </summary>
		/// <param name="scalar">The scalar.</param>
		/// <param name="vector">The second vector.</param>
		/// <returns>The result of the vector division.</returns>
		public static float2 operator /(float scalar, float2 vector)
		{
			return new float2(scalar / vector._x, scalar / vector._y);
		}

		/// <summary>
		/// Performs minimum of every component of a float2 vector against a float2 vector.
		/// </summary>
		/// <param name="vector2">The vector to to the comparison with.</param>
		/// <returns>The result of the vector operation.</returns>
		public float2 Min(float2 vector2)
		{
			// The strict less-than picks the argument whenever a comparison is false, so a NaN
			// component in this vector is replaced by the argument's component, while a NaN in the
			// argument is returned.
			return new float2((_x < vector2._x) ? _x : vector2._x, (_y < vector2._y) ? _y : vector2._y);
		}

		/// <summary>
		/// Performs minimum of every component of a float2 vector against a scalar.
		/// </summary>
		/// <param name="scalar">The scalar to to the comparison with.</param>
		/// <returns>The result of the vector operation.</returns>
		public float2 Min(float scalar)
		{
			return new float2((_x < scalar) ? _x : scalar, (_y < scalar) ? _y : scalar);
		}

		/// <summary>
		/// Performs maximum of every component of a float2 vector against a float2 vector.
		/// </summary>
		/// <param name="vector2">The vector to to the comparison with.</param>
		/// <returns>The result of the vector operation.</returns>
		public float2 Max(float2 vector2)
		{
			// The same NaN rule as Min: a comparison with NaN is false, so the argument's
			// component is taken.
			return new float2((_x > vector2._x) ? _x : vector2._x, (_y > vector2._y) ? _y : vector2._y);
		}

		/// <summary>
		/// Performs maximum of a float2 vector against a scalar.
		/// </summary>
		/// <param name="scalar">The scalar to to the comparison with.</param>
		/// <returns>The result of the vector operation.</returns>
		public float2 Max(float scalar)
		{
			return new float2((_x > scalar) ? _x : scalar, (_y > scalar) ? _y : scalar);
		}

		/// <summary>
		/// Adds another vector component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Add(float2 vector2)
		{
			return new float2(_x + vector2._x, _y + vector2._y);
		}

		/// <summary>
		/// Adds a scalar to every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Add(float scalar)
		{
			return new float2(_x + scalar, _y + scalar);
		}

		/// <summary>
		/// Subtracts another vector component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Subtract(float2 vector2)
		{
			return new float2(_x - vector2._x, _y - vector2._y);
		}

		/// <summary>
		/// Subtracts a scalar from every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Subtract(float scalar)
		{
			return new float2(_x - scalar, _y - scalar);
		}

		/// <summary>
		/// Multiplies by another vector component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Multiply(float2 vector2)
		{
			return new float2(_x * vector2._x, _y * vector2._y);
		}

		/// <summary>
		/// Multiplies every component by a scalar.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Multiply(float scalar)
		{
			return new float2(_x * scalar, _y * scalar);
		}

		/// <summary>
		/// Divides by another vector component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Divide(float2 vector2)
		{
			return new float2(_x / vector2._x, _y / vector2._y);
		}

		/// <summary>
		/// Divides every component by a scalar.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Divide(float scalar)
		{
			return new float2(_x / scalar, _y / scalar);
		}

		/// <summary>
		/// Computes this * vector2 + vector3, component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 MultiplyAdd(float2 vector2, float2 vector3)
		{
			return new float2(_x * vector2._x + vector3._x, _y * vector2._y + vector3._y);
		}

		/// <summary>
		/// Computes this * vector2 + scalar3, component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 MultiplyAdd(float2 vector2, float scalar3)
		{
			return new float2(_x * vector2._x + scalar3, _y * vector2._y + scalar3);
		}

		/// <summary>
		/// Computes this * scalar2 + vector3, component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 MultiplyAdd(float scalar2, float2 vector3)
		{
			return new float2(_x * scalar2 + vector3._x, _y * scalar2 + vector3._y);
		}

		/// <summary>
		/// Computes this * scalar2 + scalar3, component-wise.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 MultiplyAdd(float scalar2, float scalar3)
		{
			return new float2(_x * scalar2 + scalar3, _y * scalar2 + scalar3);
		}

		/// <summary>
		/// Returns the squared length of the vector.
		/// </summary>
		/// <returns>The squared length.</returns>
		public float LengthSquared()
		{
			return _x * _x + _y * _y;
		}

		/// <summary>
		/// Returns the negated vector.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Negate()
		{
			return new float2(-_x, -_y);
		}

		/// <summary>
		/// Returns the absolute value of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Abs()
		{
			// Each component is widened or computed in double and then narrowed back to float; the
			// same holds for every math method below.
			return new float2((float)Math.Abs(_x), (float)Math.Abs(_y));
		}

		/// <summary>
		/// Returns the arc cosine of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Acos()
		{
			return new float2((float)Math.Acos(_x), (float)Math.Acos(_y));
		}

		/// <summary>
		/// Returns the arc sine of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Asin()
		{
			return new float2((float)Math.Asin(_x), (float)Math.Asin(_y));
		}

		/// <summary>
		/// Returns the arc tangent of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Atan()
		{
			return new float2((float)Math.Atan(_x), (float)Math.Atan(_y));
		}

		/// <summary>
		/// Returns the two-argument arc tangent of every component against the components of x.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Atan2(float2 x)
		{
			return new float2((float)Math.Atan2(_x, x._x), (float)Math.Atan2(_y, x._y));
		}

		/// <summary>
		/// Returns the two-argument arc tangent of every component against x.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Atan2(float x)
		{
			return new float2((float)Math.Atan2(_x, x), (float)Math.Atan2(_y, x));
		}

		/// <summary>
		/// Returns the ceiling of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Ceiling()
		{
			return new float2((float)Math.Ceiling(_x), (float)Math.Ceiling(_y));
		}

		/// <summary>
		/// Returns the cosine of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Cos()
		{
			return new float2((float)Math.Cos(_x), (float)Math.Cos(_y));
		}

		/// <summary>
		/// Returns the hyperbolic cosine of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Cosh()
		{
			return new float2((float)Math.Cosh(_x), (float)Math.Cosh(_y));
		}

		/// <summary>
		/// Returns e raised to every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Exp()
		{
			return new float2((float)Math.Exp(_x), (float)Math.Exp(_y));
		}

		/// <summary>
		/// Returns the floor of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Floor()
		{
			return new float2((float)Math.Floor(_x), (float)Math.Floor(_y));
		}

		/// <summary>
		/// Returns the natural logarithm of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Log()
		{
			return new float2((float)Math.Log(_x), (float)Math.Log(_y));
		}

		/// <summary>
		/// Returns the logarithm of every component in the matching base of newBase.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Log(float2 newBase)
		{
			// Math.Log(a, b) is log of a in base b, so (8, 9) with base (2, 3) gives (3, 2).
			return new float2((float)Math.Log(_x, newBase._x), (float)Math.Log(_y, newBase._y));
		}

		/// <summary>
		/// Returns the logarithm of every component in the given base.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Log(float newBase)
		{
			return new float2((float)Math.Log(_x, newBase), (float)Math.Log(_y, newBase));
		}

		/// <summary>
		/// Returns the base-10 logarithm of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Log10()
		{
			return new float2((float)Math.Log10(_x), (float)Math.Log10(_y));
		}

		/// <summary>
		/// Raises every component to the matching power in y.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Pow(float2 y)
		{
			return new float2((float)Math.Pow(_x, y._x), (float)Math.Pow(_y, y._y));
		}

		/// <summary>
		/// Raises every component to the power y.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Pow(float y)
		{
			return new float2((float)Math.Pow(_x, y), (float)Math.Pow(_y, y));
		}

		/// <summary>
		/// Rounds every component to the nearest integer.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Round()
		{
			// Math.Round rounds halves to even: 2.5 gives 2, 3.5 gives 4.
			return new float2((float)Math.Round(_x), (float)Math.Round(_y));
		}

		/// <summary>
		/// Returns the sign of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Sign()
		{
			// Math.Sign throws on a NaN component.
			return new float2((float)Math.Sign(_x), (float)Math.Sign(_y));
		}

		/// <summary>
		/// Returns the sine of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Sin()
		{
			return new float2((float)Math.Sin(_x), (float)Math.Sin(_y));
		}

		/// <summary>
		/// Returns the hyperbolic sine of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Sinh()
		{
			return new float2((float)Math.Sinh(_x), (float)Math.Sinh(_y));
		}

		/// <summary>
		/// Returns the square root of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Sqrt()
		{
			return new float2((float)Math.Sqrt(_x), (float)Math.Sqrt(_y));
		}

		/// <summary>
		/// Returns the tangent of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Tan()
		{
			return new float2((float)Math.Tan(_x), (float)Math.Tan(_y));
		}

		/// <summary>
		/// Returns the hyperbolic tangent of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Tanh()
		{
			return new float2((float)Math.Tanh(_x), (float)Math.Tanh(_y));
		}

		/// <summary>
		/// Truncates every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Truncate()
		{
			return new float2((float)Math.Truncate(_x), (float)Math.Truncate(_y));
		}

		/// <summary>
		/// Returns the reciprocal of every component.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Reciprocal()
		{
			// A zero component gives positive or negative infinity, not an exception.
			return new float2(1f / _x, 1f / _y);
		}

		/// <summary>
		/// Linearly interpolates towards vector2 by the per-component amounts in t.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Lerp(float2 vector2, float2 t)
		{
			// t of 0 returns this vector and 1 returns vector2; t outside 0..1 extrapolates rather
			// than clamping.
			return new float2(_x + (vector2._x - _x) * t._x, _y + (vector2._y - _y) * t._y);
		}

		/// <summary>
		/// Linearly interpolates towards vector2 by the amount t.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Lerp(float2 vector2, float t)
		{
			return new float2(_x + (vector2._x - _x) * t, _y + (vector2._y - _y) * t);
		}

		/// <summary>
		/// Clamps every component between the matching components of min and max.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Clamp(float2 min, float2 max)
		{
			// The lower bound is tested first, so when min exceeds max the result is min. A NaN
			// component passes both tests and is returned unchanged.
			return new float2((!(_x < min._x)) ? ((!(_x > max._x)) ? _x : max._x) : min._x, (!(_y < min._y)) ? ((!(_y > max._y)) ? _y : max._y) : min._y);
		}

		/// <summary>
		/// Clamps every component between min and max.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Clamp(float min, float max)
		{
			return new float2((!(_x < min)) ? ((!(_x > max)) ? _x : max) : min, (!(_y < min)) ? ((!(_y > max)) ? _y : max) : min);
		}

		/// <summary>
		/// Clamps every component between 0 and 1.
		/// </summary>
		/// <returns>The result of the vector operation.</returns>
		public float2 Saturate()
		{
			// NaN passes through unchanged, because both comparisons are false.
			return new float2((!(_x < 0f)) ? ((!(_x > 1f)) ? _x : 1f) : 0f, (!(_y < 0f)) ? ((!(_y > 1f)) ? _y : 1f) : 0f);
		}

		/// <summary>
		/// Returns the dot product with another vector.
		/// </summary>
		/// <returns>The dot product.</returns>
		public float Dot(float2 vector2)
		{
			return _x * vector2._x + _y * vector2._y;
		}

		/// <summary>
		/// Returns the sum of the components.
		/// </summary>
		/// <returns>The sum of the components.</returns>
		public float Sum()
		{
			return _x + _y;
		}

		/// <summary>
		/// Returns a boolean indicating whether the two given vectors are equal.
		/// </summary>
		/// <param name="vector1">The first vector to compare.</param>
		/// <param name="vector2">The second vector to compare.</param>
		/// <returns>True if the vectors are equal; False otherwise.</returns>
		public static bool operator ==(float2 vector1, float2 vector2)
		{
			// IEEE comparison: NaN never equals itself, and 0 equals -0.
			if (vector1._x == vector2._x)
			{
				return vector1._y == vector2._y;
			}
			return false;
		}

		/// <summary>
		/// Returns a boolean indicating whether the two given vectors are not equal.
		/// </summary>
		/// <param name="vector1">The first vector to compare.</param>
		/// <param name="vector2">The second vector to compare.</param>
		/// <returns>True if the vectors are not equal; False if they are equal.</returns>
		public static bool operator !=(float2 vector1, float2 vector2)
		{
			return !(vector1 == vector2);
		}

		/// <summary>
		/// Tests whether the two float2 points are the same.
		/// </summary>
		/// <param name="vector1">The first float2 point.</param>
		/// <param name="vector2">The second float2 point.</param>
		/// <returns>True if the two float2 points are the same; False otherwise.</returns>
		public static bool Equals(float2 vector1, float2 vector2)
		{
			// float.Equals treats NaN as equal to NaN, unlike ==, so Equals and == differ for NaN
			// components.
			if (vector1._x.Equals(vector2._x))
			{
				return vector1._y.Equals(vector2._y);
			}
			return false;
		}

		/// <summary>
		/// Tests whether the instance is equal to the specified object.
		/// </summary>
		/// <param name="o">An object to test.</param>
		/// <returns>True if the specified object is a float2 and equals the instance; False otherwise.</returns>
		public override bool Equals(object o)
		{
			if (o == null || !(o is float2 a))
			{
				return false;
			}
			return Equals(this, a);
		}

		/// <summary>
		/// Tests whether the instance is equal to the specified object.
		/// </summary>
		/// <param name="value">An object to test.</param>
		/// <returns>True if the specified object equals the instance; False otherwise.</returns>
		public bool Equals(float2 value)
		{
			return Equals(this, value);
		}

		/// <summary>
		/// Computes the Hash code for the float2 structure.
		/// </summary>
		/// <returns>The computed Hash Code.</returns>
		public override int GetHashCode()
		{
			// Swapped components such as (1, 2) and (2, 1) give the same hash.
			return _x.GetHashCode() ^ _y.GetHashCode();
		}

		/// <summary>
		/// Parses a source string representing a float2.
		/// </summary>
		/// <param name="source">The input source string.</param>
		/// <returns>The output float2.</returns>
		public static float2 Parse(string source)
		{
			System.Globalization.CultureInfo invariantCulture = System.Globalization.CultureInfo.InvariantCulture;
			// Parsing always uses the invariant culture, while ToString with no provider passes
			// null, which string.Format resolves to the current culture; output in a comma-decimal
			// culture may not read back in.
			TokenizerHelper2 tokenizerHelper = new TokenizerHelper2(source, invariantCulture);
			string firstToken = tokenizerHelper.NextTokenRequired();
			// Exactly two numbers are required; a missing one or an extra trailing token throws.
			float2 result = new float2(Convert.ToSingle(firstToken, invariantCulture), Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture));
			tokenizerHelper.LastTokenRequired();
			return result;
		}

		/// <summary>
		/// Converts the instance to its equivalent string representation.
		/// </summary>
		/// <returns>The equivalent string representation.</returns>
		public override string ToString()
		{
			return ConvertToString(null, null);
		}

		/// <summary>
		/// Converts the instance to its equivalent string representation.
		/// </summary>
		/// <param name="provider">Culture-specific format information.</param>
		/// <returns>The equivalent string representation.</returns>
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
			// Unlike Rational, the separator is taken from the provider.
			char separator = TokenizerHelper2.GetNumericListSeparator(provider);
			// A null format leaves the placeholders as {1:} and {2:}, which format with the
			// default format.
			return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}", new object[3] { separator, _x, _y });
		}
	}
}
