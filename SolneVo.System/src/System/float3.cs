/*
 * Defines a three-component single-precision vector value type with component properties, swizzle
 * properties, arithmetic operators, element-wise math functions, equality and text conversion.
 * Apart from the constructors and the property setters, including the swizzle setters, every
 * member reads the fields x, y and z and returns a new value instead of changing the receiver. The
 * element-wise math methods widen each component to double for System.Math and narrow each result
 * back to float. Parse reads three numbers with the invariant culture through TokenizerHelper2.
 * ToString joins the components with the list separator that TokenizerHelper2 reports for the
 * format provider.
 */
using System;
using System.Globalization;

namespace System
{
    public struct float3 : IFormattable
    {
        /// <summary>
        /// These are the backing components, used by every member below. They are internal, so
        /// other types in the assembly can read them directly, as this file reads float2's _x and
        /// _y. A default float3 has all three set to zero.
        /// </summary>
        internal float x;
        internal float y;
        internal float z;

        /// <summary>
        /// Broadcasts one value to all three components, so new float3(2) holds (2, 2, 2).
        /// </summary>
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float3(float x)
        {
            this.x = x;
            this.y = x;
            this.z = x;
        }

        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float3(float x, float y)
        {
            this.x = x;
            this.y = y;
            this.z = y;
        }

        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float3(float3 xyz)
        {
            this.x = xyz.x;
            this.y = xyz.y;
            this.z = xyz.z;
        }

        /// <summary>
        /// Takes x and y from the float2's _x and _y fields and z from the scalar. new float3(new
        /// float2(1, 2), 3) gives (1, 2, 3).
        /// </summary>
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float3(float2 xy, float z)
        {
            this.x = xy._x;
            this.y = xy._y;
            this.z = z;
        }

        /// <summary>
        /// The mirror of the previous constructor: the scalar becomes x and the float2 fills y and
        /// z. new float3(1, new float2(2, 3)) gives (1, 2, 3).
        /// </summary>
        [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float3(float x, float2 yz)
        {
            this.x = x;
            this.y = yz._x;
            this.z = yz._y;
        }

        /// <summary>
        /// The setter changes this instance in place. Because float3 is a struct, any copy taken
        /// earlier keeps its old value.
        /// </summary>
        public float X
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return x;
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                x = value;
            }
        }

        public float Y
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return y;
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                y = value;
            }
        }

        public float Z
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return z;
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                z = value;
            }
        }


        /// <summary>
        /// This property is get-only. Across this type, only swizzles whose letters are all
        /// different have a setter. Each getter builds a new float2, so changing the returned value
        /// never affects this vector.
        /// </summary>
        public float2 XX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(x, x);
            }
        }

        /// <summary>
        /// The getter copies x and y into a new float2. The setter writes value._x into x and
        /// value._y into y and leaves z untouched.
        /// </summary>
        public float2 XY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(x, y);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                x = value._x;
                y = value._y;
            }
        }

        public float2 XZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(x, z);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                x = value._x;
                z = value._y;
            }
        }

        /// <summary>
        /// The setter follows the letter order rather than the field order. Assigning v.YX = new
        /// float2(5, 7) stores y = 5 and x = 7.
        /// </summary>
        public float2 YX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(y, x);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                y = value._x;
                x = value._y;
            }
        }

        public float2 YY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(y, y);
            }
        }

        public float2 YZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(y, z);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                y = value._x;
                z = value._y;
            }
        }

        /// <summary>
        /// The setter stores value._x in z and value._y in x. Assigning new float2(1, 2) leaves the
        /// vector as (2, y, 1).
        /// </summary>
        public float2 ZX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(z, x);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                z = value._x;
                x = value._y;
            }
        }

        public float2 ZY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(z, y);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                z = value._x;
                y = value._y;
            }
        }

        public float2 ZZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(z, z);
            }
        }

        /// <summary>
        /// In three-letter swizzles, the name lists which components fill the new vector's x, y and
        /// z, in order. For example, (1, 2, 3).XXY gives (1, 1, 2).
        /// </summary>
        public float3 XXX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, x, x);
            }
        }

        public float3 XXY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, x, y);
            }
        }

        public float3 XXZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, x, z);
            }
        }

        public float3 XYX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, y, x);
            }
        }

        public float3 XYY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, y, y);
            }
        }

        /// <summary>
        /// The getter is a plain copy, and the setter overwrites all three fields. This makes XYZ
        /// equivalent to assigning the whole vector.
        /// </summary>
        public float3 XYZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, y, z);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                x = value.x;
                y = value.y;
                z = value.z;
            }
        }

        public float3 XZX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, z, x);
            }
        }

        /// <summary>
        /// The setter routes value.y into z and value.z into y. v.XZY = (1, 2, 3) stores x = 1, z =
        /// 2, y = 3, so reading XZY back returns (1, 2, 3).
        /// </summary>
        public float3 XZY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, z, y);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                x = value.x;
                z = value.y;
                y = value.z;
            }
        }

        public float3 XZZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(x, z, z);
            }
        }

        public float3 YXX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, x, x);
            }
        }

        public float3 YXY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, x, y);
            }
        }

        /// <summary>
        /// The setter swaps the first two components. v.YXZ = (1, 2, 3) leaves the fields as (2, 1,
        /// 3).
        /// </summary>
        public float3 YXZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, x, z);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                y = value.x;
                x = value.y;
                z = value.z;
            }
        }

        public float3 YYX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, y, x);
            }
        }

        public float3 YYY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, y, y);
            }
        }

        public float3 YYZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, y, z);
            }
        }

        /// <summary>
        /// Assigning v.YZX = (1, 2, 3) stores y = 1, z = 2, x = 3, so the fields become (3, 1, 2).
        /// </summary>
        public float3 YZX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, z, x);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                y = value.x;
                z = value.y;
                x = value.z;
            }
        }

        public float3 YZY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, z, y);
            }
        }

        public float3 YZZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(y, z, z);
            }
        }

        public float3 ZXX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, x, x);
            }
        }

        /// <summary>
        /// Assigning v.ZXY = (1, 2, 3) stores z = 1, x = 2, y = 3, so the fields become (2, 3, 1).
        /// </summary>
        public float3 ZXY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, x, y);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                z = value.x;
                x = value.y;
                y = value.z;
            }
        }

        public float3 ZXZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, x, z);
            }
        }

        /// <summary>
        /// This swizzle reverses the order both ways. Assigning (1, 2, 3) stores (3, 2, 1), and
        /// reading it gives the reverse of the fields.
        /// </summary>
        public float3 ZYX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, y, x);
            }

            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                z = value.x;
                y = value.y;
                x = value.z;
            }
        }

        public float3 ZYY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, y, y);
            }
        }

        public float3 ZYZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, y, z);
            }
        }

        public float3 ZZX
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, z, x);
            }
        }

        public float3 ZZY
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, z, y);
            }
        }

        public float3 ZZZ
        {
            [System.Runtime.TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(z, z, z);
            }
        }


        // vector op vector

        public static float3 operator +(float3 vector)
        {
            return new float3(vector.x, vector.y, vector.z);
        }

        /// <summary>
        /// Negating (0, 0, 0) produces negative zeros. These still compare equal to zero under both
        /// == and Equals.
        /// </summary>
        public static float3 operator -(float3 vector)
        {
            return new float3(-vector.x, -vector.y, -vector.z);
        }

        public static float3 operator +(float3 vector1, float3 vector2)
        {
            return new float3(vector1.x + vector2.x, vector1.y + vector2.y, vector1.z + vector2.z);
        }

        public static float3 operator -(float3 vector1, float3 vector2)
        {
            return new float3(vector1.x - vector2.x, vector1.y - vector2.y, vector1.z - vector2.z);
        }

        /// <summary>
        /// Computes the component-wise product, not a dot or cross product: (1, 2, 3) * (4, 5, 6) =
        /// (4, 10, 18). Dot gives the scalar sum instead.
        /// </summary>
        public static float3 operator *(float3 vector1, float3 vector2)
        {
            return new float3(vector1.x * vector2.x, vector1.y * vector2.y, vector1.z * vector2.z);
        }

        /// <summary>
        /// Float division never throws. A zero divisor component yields positive or negative
        /// infinity, or NaN for 0/0, in that component alone.
        /// </summary>
        public static float3 operator /(float3 vector1, float3 vector2)
        {
            return new float3(vector1.x / vector2.x, vector1.y / vector2.y, vector1.z / vector2.z);
        }

        // vector op scalar

        public static float3 operator +(float3 vector, float scalar)
        {
            // Adds the scalar to every component: (1, 2, 3) + 1 = (2, 3, 4).
            return new float3(vector.x + scalar, vector.y + scalar, vector.z + scalar);
        }

        public static float3 operator -(float3 vector, float scalar)
        {
            return new float3(vector.x - scalar, vector.y - scalar, vector.z - scalar);
        }

        public static float3 operator *(float3 vector, float scalar)
        {
            return new float3(vector.x * scalar, vector.y * scalar, vector.z * scalar);
        }

        /// <summary>
        /// A zero scalar turns each nonzero component into an infinity and each zero component into
        /// NaN, without an exception.
        /// </summary>
        public static float3 operator /(float3 vector, float scalar)
        {
            return new float3(vector.x / scalar, vector.y / scalar, vector.z / scalar);
        }

        // scalar op vector

        public static float3 operator +(float scalar, float3 vector)
        {
            return new float3(scalar + vector.x, scalar + vector.y, scalar + vector.z);
        }

        /// <summary>
        /// Operand order matters here: 10 - (1, 2, 3) = (9, 8, 7), while (1, 2, 3) - 10 = (-9, -8,
        /// -7).
        /// </summary>
        public static float3 operator -(float scalar, float3 vector)
        {
            return new float3(scalar - vector.x, scalar - vector.y, scalar - vector.z);
        }

        public static float3 operator *(float scalar, float3 vector)
        {
            return new float3(scalar * vector.x, scalar * vector.y, scalar * vector.z);
        }

        /// <summary>
        /// Divides the scalar by each component: 1 / (2, 4, 0) = (0.5, 0.25, +infinity). This
        /// matches (2, 4, 0).Reciprocal().
        /// </summary>
        public static float3 operator /(float scalar, float3 vector)
        {
            return new float3(scalar / vector.x, scalar / vector.y, scalar / vector.z);
        }


        // vector functions: vector

        public float3 Min(float3 vector2)
        {
            // Picks the smaller value per component with a plain less-than test. When either side
            // is NaN the test is false, so the argument's component is taken.
            return new float3(x < vector2.x ? x : vector2.x, y < vector2.y ? y : vector2.y, z < vector2.z ? z : vector2.z);
        }

        public float3 Min(float scalar)
        {
            // Caps each component at the scalar: (1, 5, 9).Min(4) = (1, 4, 4).
            return new float3(x < scalar ? x : scalar, y < scalar ? y : scalar, z < scalar ? z : scalar);
        }

        public float3 Max(float3 vector2)
        {
            // Uses the same NaN rule as Min: a false comparison selects the argument's component.
            return new float3(x > vector2.x ? x : vector2.x, y > vector2.y ? y : vector2.y, z > vector2.z ? z : vector2.z);
        }

        public float3 Max(float scalar)
        {
            // Raises each component to at least the scalar: (1, 5, 9).Max(4) = (4, 5, 9).
            return new float3(x > scalar ? x : scalar, y > scalar ? y : scalar, z > scalar ? z : scalar);
        }

        /// <summary>
        /// The named methods from here through Divide match the operators. Each returns a new
        /// vector and leaves this one unchanged.
        /// </summary>
        public float3 Add(float3 vector2)
        {
            return new float3(x + vector2.x, y + vector2.y, z + vector2.z);
        }

        public float3 Add(float scalar)
        {
            return new float3(x + scalar, y + scalar, z + scalar);
        }

        public float3 Subtract(float3 vector2)
        {
            return new float3(x - vector2.x, y - vector2.y, z - vector2.z);
        }

        public float3 Subtract(float scalar)
        {
            return new float3(x - scalar, y - scalar, z - scalar);
        }

        public float3 Multiply(float3 vector2)
        {
            return new float3(x * vector2.x, y * vector2.y, z * vector2.z);
        }

        public float3 Multiply(float scalar)
        {
            return new float3(x * scalar, y * scalar, z * scalar);
        }

        public float3 Divide(float3 vector2)
        {
            return new float3(x / vector2.x, y / vector2.y, z / vector2.z);
        }

        public float3 Divide(float scalar)
        {
            return new float3(x / scalar, y / scalar, z / scalar);
        }

        /// <summary>
        /// Multiplies this vector by vector2 per component, then adds vector3. (1, 2,
        /// 3).MultiplyAdd((2, 2, 2), (1, 1, 1)) gives (3, 5, 7).
        /// </summary>
        public float3 MultiplyAdd(float3 vector2, float3 vector3)
        {
            return new float3(x * vector2.x + (vector3.x), y * vector2.y + (vector3.y), z * vector2.z + (vector3.z));
        }

        /// <summary>
        /// Adds the same scalar after the component-wise product: (1, 2, 3).MultiplyAdd((2, 2, 2),
        /// 1) = (3, 5, 7).
        /// </summary>
        public float3 MultiplyAdd(float3 vector2, float scalar3)
        {
            return new float3(x * vector2.x + scalar3, y * vector2.y + scalar3, z * vector2.z + scalar3);
        }

        /// <summary>
        /// The scalar scales every component, then the vector's components are added: (1, 2,
        /// 3).MultiplyAdd(2, (0, 1, 0)) = (2, 5, 6).
        /// </summary>
        public float3 MultiplyAdd(float scalar2, float3 vector3)
        {
            return new float3(x * scalar2 + (vector3.x), y * scalar2 + (vector3.y), z * scalar2 + (vector3.z));
        }

        /// <summary>
        /// Computes x * scalar2 + scalar3 per component: (1, 2, 3).MultiplyAdd(2, 1) = (3, 5, 7).
        /// </summary>
        public float3 MultiplyAdd(float scalar2, float scalar3)
        {
            return new float3(x * scalar2 + scalar3, y * scalar2 + scalar3, z * scalar2 + scalar3);
        }
        // vector functions: returns float

        public float Norm1()
        {
            // Returns the mean of the absolute values, not their sum. The constant is the float
            // nearest one third, so (3, -6, 0) gives 9 / 3 = 3.
            return 0.333333343f * (Math.Abs(x) + Math.Abs(y) + Math.Abs(z));
        }

        /// <summary>
        /// No square root is taken: (1, 2, 2) gives 9, not 3. Compare the result against squared
        /// thresholds.
        /// </summary>
        public float LengthSquared()
        {
            return x * x + y * y + z * z;
        }

        // vector functions: returns vector

        public float3 Negate()
        {
            // Gives the same result as the unary minus operator.
            return new float3(-x, -y, -z);
        }

        public float3 Abs()
        {
            // Maps each component to its absolute value: (-1, 2, -3) gives (1, 2, 3).
            return new float3((float)Math.Abs(x), (float)Math.Abs(y), (float)Math.Abs(z));
        }

        public float3 Acos()
        {
            // Each component is widened to double, passed to Math.Acos and narrowed back. Inputs
            // outside [-1, 1] give NaN in that component.
            return new float3((float)Math.Acos(x), (float)Math.Acos(y), (float)Math.Acos(z));
        }

        public float3 Asin()
        {
            // Inputs outside [-1, 1] yield NaN. In-range results lie in [-π/2, π/2].
            return new float3((float)Math.Asin(x), (float)Math.Asin(y), (float)Math.Asin(z));
        }

        public float3 Atan()
        {
            // Results lie strictly between -π/2 and π/2 for finite inputs.
            return new float3((float)Math.Atan(x), (float)Math.Atan(y), (float)Math.Atan(z));
        }

        public float3 Atan2(float3 x)
        {
            // The parameter x shadows the field, so this.x names the field. This vector supplies
            // the y argument of Math.Atan2 and the parameter supplies the x argument: (1, 1,
            // 0).Atan2((1, -1, 1)) ≈ (π/4, 3π/4, 0).
            return new float3((float)Math.Atan2(this.x, x.x), (float)Math.Atan2(y, x.y), (float)Math.Atan2(z, x.z));
        }

        public float3 Atan2(float x)
        {
            // The same scalar serves as the x argument for every component: (1, 0, -1).Atan2(1) ≈
            // (π/4, 0, -π/4).
            return new float3((float)Math.Atan2(this.x, x), (float)Math.Atan2(y, x), (float)Math.Atan2(z, x));
        }

        public float3 Ceiling()
        {
            // Rounds toward positive infinity: (-1.5, 1.2, 3) becomes (-1, 2, 3).
            return new float3((float)Math.Ceiling(x), (float)Math.Ceiling(y), (float)Math.Ceiling(z));
        }

        public float3 Cos()
        {
            return new float3((float)Math.Cos(x), (float)Math.Cos(y), (float)Math.Cos(z));
        }

        public float3 Cosh()
        {
            // Large inputs overflow when narrowed to float and become +infinity.
            return new float3((float)Math.Cosh(x), (float)Math.Cosh(y), (float)Math.Cosh(z));
        }

        public float3 Exp()
        {
            // The double result narrows to float, so large components overflow. Exp(100) ≈ 2.7e43
            // exceeds float's maximum of about 3.4e38 and becomes +infinity.
            return new float3((float)Math.Exp(x), (float)Math.Exp(y), (float)Math.Exp(z));
        }

        public float3 Floor()
        {
            // Rounds toward negative infinity: (-1.5, 1.2, 3) becomes (-2, 1, 3).
            return new float3((float)Math.Floor(x), (float)Math.Floor(y), (float)Math.Floor(z));
        }

        public float3 Log()
        {
            // Computes the natural log per component: zero gives -infinity and negative input
            // gives NaN.
            return new float3((float)Math.Log(x), (float)Math.Log(y), (float)Math.Log(z));
        }

        public float3 Log(float3 newBase)
        {
            // Each component uses its own base: (8, 9, 100).Log((2, 3, 10)) = (3, 2, 2).
            return new float3((float)Math.Log(x, newBase.x), (float)Math.Log(y, newBase.y), (float)Math.Log(z, newBase.z));
        }

        public float3 Log(float newBase)
        {
            // One base is used for all three components: (4, 8, 16).Log(2) = (2, 3, 4).
            return new float3((float)Math.Log(x, newBase), (float)Math.Log(y, newBase), (float)Math.Log(z, newBase));
        }

        public float3 Log10()
        {
            return new float3((float)Math.Log10(x), (float)Math.Log10(y), (float)Math.Log10(z));
        }

        public float3 Pow(float3 y)
        {
            // The parameter y shadows the field, so this.y is the second base. The argument
            // supplies the exponents: (2, 3, 4).Pow((3, 2, 0.5)) = (8, 9, 2).
            return new float3((float)Math.Pow(x, y.x), (float)Math.Pow(this.y, y.y), (float)Math.Pow(z, y.z));
        }

        public float3 Pow(float y)
        {
            // Raises every component to the same power: (2, 3, 4).Pow(2) = (4, 9, 16).
            return new float3((float)Math.Pow(x, y), (float)Math.Pow(this.y, y), (float)Math.Pow(z, y));
        }

        public float3 Round()
        {
            // Math.Round(double) sends midpoints to the even neighbour, so (0.5, 1.5, 2.5) becomes
            // (0, 2, 2).
            return new float3((float)Math.Round(x), (float)Math.Round(y), (float)Math.Round(z));
        }

        public float3 Sign()
        {
            // Math.Sign returns -1, 0 or 1 as an int, which is converted to float. It throws
            // ArithmeticException for NaN, so one NaN component makes the whole call throw.
            return new float3((float)Math.Sign(x), (float)Math.Sign(y), (float)Math.Sign(z));
        }

        public float3 Sin()
        {
            return new float3((float)Math.Sin(x), (float)Math.Sin(y), (float)Math.Sin(z));
        }

        public float3 Sinh()
        {
            return new float3((float)Math.Sinh(x), (float)Math.Sinh(y), (float)Math.Sinh(z));
        }

        public float3 Sqrt()
        {
            // A negative component yields NaN in that slot only.
            return new float3((float)Math.Sqrt(x), (float)Math.Sqrt(y), (float)Math.Sqrt(z));
        }

        public float3 Tan()
        {
            return new float3((float)Math.Tan(x), (float)Math.Tan(y), (float)Math.Tan(z));
        }

        public float3 Tanh()
        {
            return new float3((float)Math.Tanh(x), (float)Math.Tanh(y), (float)Math.Tanh(z));
        }

        public float3 Truncate()
        {
            // Drops the fraction toward zero: (-1.7, 1.7, 2) becomes (-1, 1, 2). Floor would give
            // -2 for the first component.
            return new float3((float)Math.Truncate(x), (float)Math.Truncate(y), (float)Math.Truncate(z));
        }

        public float3 Reciprocal()
        {
            // A zero component becomes +infinity, and a negative zero becomes -infinity; no
            // exception is thrown.
            return new float3(1f / x, 1f / y, 1f / z);
        }

        public float3 Lerp(float3 vector2, float3 t)
        {
            // Each component has its own weight. t.x = 0 keeps x, t.x = 1 gives vector2.x, and
            // values outside [0, 1] extrapolate.
            return new float3(x + (vector2.x - x) * t.x, y + (vector2.y - y) * t.y, z + (vector2.z - z) * t.z);
        }

        public float3 Lerp(float3 vector2, float t)
        {
            // Computes this + (vector2 - this) * t: from (0, 10, 20) to (10, 10, 0) with t = 0.25,
            // the result is (2.5, 10, 15).
            return new float3(x + (vector2.x - x) * t, y + (vector2.y - y) * t, z + (vector2.z - z) * t);
        }

        public float3 Clamp(float3 min, float3 max)
        {
            // The lower bound is tested first, so a component below min becomes min even when min
            // exceeds max. A NaN component fails both tests and passes through.
            return new float3(
              x < min.x ? min.x : x > max.x ? max.x : x,
              y < min.y ? min.y : y > max.y ? max.y : y,
              z < min.z ? min.z : z > max.z ? max.z : z);
        }

        public float3 Clamp(float min, float max)
        {
            // Uses the same bounds for all components: (-1, 0.5, 9).Clamp(0, 5) = (0, 0.5, 5).
            return new float3(
              x < min ? min : x > max ? max : x,
              y < min ? min : y > max ? max : y,
              z < min ? min : z > max ? max : z);
        }

        public float3 Saturate()
        {
            // Clamps each component to [0, 1]: (-0.5, 0.3, 2) becomes (0, 0.3, 1). NaN passes
            // through because both comparisons are false.
            return new float3(
              x < 0 ? 0 : x > 1 ? 1 : x,
              y < 0 ? 0 : y > 1 ? 1 : y,
              z < 0 ? 0 : z > 1 ? 1 : z);
        }

        public float Dot(float3 vector2)
        {
            // Returns the scalar sum of the component-wise products: (1, 2, 3) and (4, 5, 6) give
            // 4 + 10 + 18 = 32.
            return x * vector2.x + y * vector2.y + z * vector2.z;
        }

        public float Sum()
        {
            // Adds the components without taking absolute values: (1, -2, 3) gives 2.
            return x + y + z;
        }

        public static bool operator ==(float3 vector1, float3 vector2)
        {
            // Uses IEEE comparison per component. A NaN component makes the vector unequal even to
            // itself, while 0 and -0 compare equal.
            return vector1.x == vector2.x &&  vector1.y == vector2.y && vector1.z == vector2.z;
        }

        public static bool operator !=(float3 vector1, float3 vector2)
        {
            return !(vector1 == vector2);
        }

        public static bool Equals(float3 vector1, float3 vector2)
        {
            // float.Equals treats NaN as equal to NaN, so Equals(v, v) is true even when v == v is
            // false. Hash-based collections go through this method, not through ==.
            return vector1.x.Equals(vector2.x) && vector1.y.Equals(vector2.y) && vector1.z.Equals(vector2.z);
        }

        public override bool Equals(object o)
        {
            // A null reference or a boxed value of another type returns false. Otherwise the box
            // is unboxed into a local copy and compared component by component.
            if (o == null || !(o is float3))
            {
                return false;
            }
            float3 vector = (float3)o;
            return Equals(this, vector);
        }

        public bool Equals(float3 value)
        {
            // Delegates to the static overload, so it keeps the NaN rule of Equals rather than
            // that of ==.
            return Equals(this, value);
        }

        public override int GetHashCode()
        {
            // XOR of the three component hashes is order-independent, so (1, 2, 3) and (3, 2, 1)
            // share a hash. Equals still tells them apart.
            return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        }

        public static float3 Parse(string source)
        {
            // Parsing always uses the invariant culture, regardless of the current culture. "1.5"
            // therefore reads with a decimal point.
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            TokenizerHelper2 tokenizerHelper = new TokenizerHelper2(source, formatProvider);

            // Tokens are taken in x, y, z order; how the source is split into tokens is up to
            // TokenizerHelper2. After the third value, LastTokenRequired is called on what
            // remains.
            string tempString = tokenizerHelper.NextTokenRequired();
            float3 value = new float3(
                Convert.ToSingle(tempString, formatProvider),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), formatProvider),
                Convert.ToSingle(tokenizerHelper.NextTokenRequired(), formatProvider));

            // There should be no more tokens in this string.
            tokenizerHelper.LastTokenRequired();

            return value;
        }

        public override string ToString()
        {
            // A null provider makes String.Format use the current culture, whereas Parse reads
            // with the invariant culture.
            return ToString(null /* format string */, null /* format provider */);
        }

        public string ToString(IFormatProvider provider)
        {
            return ToString(null /* format string */, provider);
        }

        /// <summary>
        /// Composite formatting and string interpolation call this method, so $"{v:F2}" reaches the
        /// internal overload with format "F2".
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ToString(format, provider);
        }

        internal string ToString(string format, IFormatProvider provider)
        {
            // The format string is spliced into each of the three placeholders, and placeholder 0
            // is the separator. With format "F1" and a ',' separator, (1, 2, 3) becomes
            // "1.0,2.0,3.0". A null format leaves "{1:}", which formats each component in the
            // default way.
            char separator = TokenizerHelper2.GetNumericListSeparator(provider);
            return String.Format(provider,
                                 "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}",
                                 separator,
                                 x, y, z
                             );
        }
    }
}
