/*
 * Stores four single-precision floats as a value type and works on them lane by lane. Instances
 * are built from scalars or from float2 and float3 pieces, read and written through X, Y, Z, W and
 * swizzle properties, combined with operators, and passed through System.Math functions. Every
 * member except the property setters returns a new float4 or a scalar and leaves the instance
 * unchanged, so calling code sees ordinary value-copy behaviour. For text, ConvertToString joins
 * the components with a separator from TokenizerHelper2 using the caller's provider, and Parse
 * reads four tokens back with the invariant culture.
 */
using System;
using System.Globalization;
using System.Runtime;

namespace System
{
    /// <summary>
    /// Value type holding x, y, z and w; assignment and argument passing copy all four floats, and
    /// default(float4) is (0, 0, 0, 0). Implementing IFormattable lets composite formatting such as
    /// string.Format("{0:F2}", v) pass its format string down to each component through the
    /// explicit ToString(string, IFormatProvider).
    /// </summary>
    public struct float4 : IFormattable
    {
        /// <summary>
        /// Backing value for One, built once when the type is first initialised. Because float4 is
        /// a struct, One hands out copies, so changing a value obtained from One never alters this
        /// field.
        /// </summary>
        private static readonly float4 one = new float4(1f, 1f, 1f, 1f);

        /// <summary>
        /// The four components are internal, so any code in this assembly can read or write them
        /// without the X..W properties; this type itself reads float2 the same way through its _x
        /// and _y fields.
        /// </summary>
        internal float _x;

        internal float _y;

        internal float _z;

        internal float _w;

        /// <summary>
        /// Returns (1, 1, 1, 1) as a fresh copy of the static field. Multiplying by it with the
        /// component-wise * operator gives back each component of the other operand, and Dot(One)
        /// gives the same value as Sum().
        /// </summary>
        public static float4 One
        {
            get
            {
                return one;
            }
        }

        /// <summary>
        /// Broadcast constructor: all four components take the same value, so new float4(2f) is (2,
        /// 2, 2, 2). TargetedPatchingOptOut on this and the other small members marks them as
        /// eligible for inlining across native image boundaries.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float x)
        {
            _x = x;
            _y = x;
            _z = x;
            _w = x;
        }

        /// <summary>
        /// Two-value form: x goes to X and y fills the other three, so new float4(1f, 5f) yields
        /// (1, 5, 5, 5), not (1, 5, 0, 0). Code that needs zero padding must use the four-value
        /// constructor.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float x, float y)
        {
            _x = x;
            _y = y;
            _z = y;
            _w = y;
        }

        /// <summary>
        /// Three-value form repeats the last argument into W: new float4(1f, 2f, 3f) yields (1, 2,
        /// 3, 3). Pass w explicitly, or use the float3-plus-float constructor, when W must differ
        /// from Z.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float x, float y, float z)
        {
            _x = x;
            _y = y;
            _z = z;
            _w = z;
        }

        /// <summary>
        /// Primary constructor. Every operator, every Math wrapper and every four-letter swizzle
        /// getter in this type builds its result through this overload with one value per lane.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float x, float y, float z, float w)
        {
            _x = x;
            _y = y;
            _z = z;
            _w = w;
        }

        /// <summary>
        /// Copy constructor; since float4 is a value type, plain assignment already copies, so new
        /// float4(a) gives the same four values as writing b = a.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float4 xyzw)
        {
            _x = xyzw._x;
            _y = xyzw._y;
            _z = xyzw._z;
            _w = xyzw._w;
        }

        /// <summary>
        /// Extends a float3 with a W: new float4(new float3(1, 2, 3), 1f) gives (1, 2, 3, 1). The
        /// float3 is read through its lowercase x, y and z members, whereas float2 arguments
        /// elsewhere are read through their internal _x and _y fields.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float3 xyz, float w)
        {
            _x = xyz.x;
            _y = xyz.y;
            _z = xyz.z;
            _w = w;
        }

        /// <summary>
        /// Shifts a float3 into the last three slots: with x = 0 and yzw = (1, 2, 3) the result is
        /// (0, 1, 2, 3); yzw.x lands in Y, not in X.
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float x, float3 yzw)
        {
            _x = x;
            _y = yzw.x;
            _z = yzw.y;
            _w = yzw.z;
        }

        /// <summary>
        /// Pair-first form: xy fills X and Y, then z and w follow, so ((1, 2), 3, 4) gives (1, 2,
        /// 3, 4).
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float2 xy, float z, float w)
        {
            _x = xy._x;
            _y = xy._y;
            _z = z;
            _w = w;
        }

        /// <summary>
        /// Places the float2 in the middle: x, then yz._x into Y and yz._y into Z, then w; (0, (5,
        /// 6), 9) gives (0, 5, 6, 9).
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float x, float2 yz, float w)
        {
            _x = x;
            _y = yz._x;
            _z = yz._y;
            _w = w;
        }

        /// <summary>
        /// Pair-last form: the float2 supplies Z and W, so (1, 2, (3, 4)) gives (1, 2, 3, 4).
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float x, float y, float2 zw)
        {
            _x = x;
            _y = y;
            _z = zw._x;
            _w = zw._y;
        }

        /// <summary>
        /// Joins two pairs: xy supplies X and Y, zw supplies Z and W; ((1, 2), (3, 4)) gives (1, 2,
        /// 3, 4).
        /// </summary>
        [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
        public float4(float2 xy, float2 zw)
        {
            _x = xy._x;
            _y = xy._y;
            _z = zw._x;
            _w = zw._y;
        }

        /// <summary>
        /// Named accessor for the first component. The setter mutates this instance, so writing X
        /// on a float4 returned by another property or method is rejected by the compiler, and
        /// writing it on a local copy changes only that copy.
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
        /// Second component; same storage as _y, which the swizzles also read and write directly.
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
        /// Third component; the one- and two-scalar constructors fill it with the last scalar they
        /// were given rather than zero.
        /// </summary>
        public float Z
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _z;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value;
            }
        }

        /// <summary>
        /// Fourth component; the one-, two- and three-scalar constructors copy their last scalar
        /// into it, so W is zero only when that scalar is zero or when W is set explicitly.
        /// </summary>
        public float W
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return _w;
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value;
            }
        }

        /// <summary>
        /// Two-letter swizzles return a new float2 holding the named slots in name order. XX and
        /// the other repeated-letter pairs have only a getter, since a setter would have to write
        /// two values into one slot; every pair with distinct letters has both.
        /// </summary>
        public float2 XX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_x, _x);
            }
        }

        /// <summary>
        /// The setter writes value._x into X and value._y into Y and leaves Z and W untouched: v =
        /// (1, 2, 3, 4); v.XY = new float2(7, 8) gives (7, 8, 3, 4). Each distinct-letter setter is
        /// the inverse of its getter, so v.XY = v.XY changes nothing.
        /// </summary>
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
        /// Non-adjacent pair: reads X and Z, and the setter writes only those two, so with (1, 2,
        /// 3, 4) the getter yields (1, 3) and Y keeps its 2 after any assignment.
        /// </summary>
        public float2 XZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_x, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _z = value._y;
            }
        }

        /// <summary>
        /// Reads X and W; v.XW = new float2(7, 8) on (1, 2, 3, 4) gives (7, 2, 3, 8), leaving the
        /// middle pair alone.
        /// </summary>
        public float2 XW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_x, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _w = value._y;
            }
        }

        /// <summary>
        /// Reversed pair: the getter returns (Y, X) and the setter writes value._x into Y and
        /// value._y into X. The right-hand side is fully evaluated into value before any field
        /// changes, so v.YX = v.XY swaps X and Y: (1, 2, 3, 4) becomes (2, 1, 3, 4).
        /// </summary>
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
                _y = value._x;
                _x = value._y;
            }
        }

        public float2 YY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_y, _y);
            }
        }

        /// <summary>
        /// Middle pair: (1, 2, 3, 4).YZ is (2, 3), and v.YZ = new float2(7, 8) gives (1, 7, 8, 4).
        /// </summary>
        public float2 YZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_y, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _z = value._y;
            }
        }

        /// <summary>
        /// Reads Y and W, giving (2, 4) for (1, 2, 3, 4); the setter writes only those two lanes.
        /// </summary>
        public float2 YW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_y, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _w = value._y;
            }
        }

        /// <summary>
        /// Same rule as every pair setter: the first float2 component goes to the slot named first,
        /// so v.ZX = new float2(5, 6) sets Z to 5 and X to 6.
        /// </summary>
        public float2 ZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_z, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _x = value._y;
            }
        }

        /// <summary>
        /// Assigning from the opposite order swaps two lanes: v.ZY = v.YZ takes value (2, 3) from
        /// (1, 2, 3, 4), writes 2 into Z and 3 into Y, and yields (1, 3, 2, 4).
        /// </summary>
        public float2 ZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_z, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _y = value._y;
            }
        }

        /// <summary>
        /// Broadcast of Z as a pair, (3, 3) for (1, 2, 3, 4); read-only because both letters name
        /// the same slot.
        /// </summary>
        public float2 ZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_z, _z);
            }
        }

        public float2 ZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_z, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _w = value._y;
            }
        }

        /// <summary>
        /// WX reads W first; assigning a float2 writes its first value into W and its second into
        /// X, with Y and Z unchanged.
        /// </summary>
        public float2 WX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_w, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _x = value._y;
            }
        }

        /// <summary>
        /// v.WY = new float2(7, 8) on (1, 2, 3, 4) writes 7 into W and 8 into Y, giving (1, 8, 3,
        /// 7).
        /// </summary>
        public float2 WY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_w, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _y = value._y;
            }
        }

        /// <summary>
        /// v.WZ = v.ZW swaps the last two lanes: value is (3, 4), W receives 3 and Z receives 4, so
        /// (1, 2, 3, 4) becomes (1, 2, 4, 3).
        /// </summary>
        public float2 WZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_w, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _z = value._y;
            }
        }

        /// <summary>
        /// Broadcast pair of W; getter only, like XX, YY and ZZ.
        /// </summary>
        public float2 WW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float2(_w, _w);
            }
        }

        /// <summary>
        /// Three-letter swizzles build a float3 from the named slots in name order; this one
        /// repeats X, giving (2, 2, 2) when X is 2. Every three-letter swizzle that repeats a
        /// letter is read-only, and each of the ones with three distinct letters has a setter.
        /// </summary>
        public float3 XXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _x, _x);
            }
        }

        /// <summary>
        /// Repeats X then adds Y: (1, 2, 3, 4).XXY is (1, 1, 2).
        /// </summary>
        public float3 XXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _x, _y);
            }
        }

        public float3 XXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _x, _z);
            }
        }

        /// <summary>
        /// Pairs a doubled X with W: (1, 2, 3, 4).XXW is (1, 1, 4); no setter because X appears
        /// twice.
        /// </summary>
        public float3 XXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _x, _w);
            }
        }

        public float3 XYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _y, _x);
            }
        }

        public float3 XYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _y, _y);
            }
        }

        /// <summary>
        /// Reads or replaces the first three components while keeping W: v = (1, 2, 3, 1); v.XYZ =
        /// new float3(4, 5, 6) gives (4, 5, 6, 1). The float3 argument is read through its x, y and
        /// z members.
        /// </summary>
        public float3 XYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _y, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value.x;
                _y = value.y;
                _z = value.z;
            }
        }

        /// <summary>
        /// Skips Z: the setter maps value.x, value.y and value.z onto X, Y and W, so the third
        /// float3 component lands in W and Z keeps its value.
        /// </summary>
        public float3 XYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _y, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value.x;
                _y = value.y;
                _w = value.z;
            }
        }

        /// <summary>
        /// X, Z, X: (1, 2, 3, 4) gives (1, 3, 1); read-only since X appears twice.
        /// </summary>
        public float3 XZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _z, _x);
            }
        }

        /// <summary>
        /// Permuted triple: the getter returns (X, Z, Y) and the setter inverts that mapping, so
        /// v.XZY = v.XYZ swaps Y and Z: (1, 2, 3, 4) becomes (1, 3, 2, 4).
        /// </summary>
        public float3 XZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _z, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value.x;
                _z = value.y;
                _y = value.z;
            }
        }

        public float3 XZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _z, _z);
            }
        }

        /// <summary>
        /// The setter writes X, Z and W and leaves Y: v.XZW = new float3(7, 8, 9) on (1, 2, 3, 4)
        /// gives (7, 2, 8, 9).
        /// </summary>
        public float3 XZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _z, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value.x;
                _z = value.y;
                _w = value.z;
            }
        }

        public float3 XWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _w, _x);
            }
        }

        /// <summary>
        /// The getter yields (X, W, Y), (1, 4, 2) for (1, 2, 3, 4); the setter sends value.y to W
        /// and value.z to Y, leaving Z alone.
        /// </summary>
        public float3 XWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _w, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value.x;
                _w = value.y;
                _y = value.z;
            }
        }

        /// <summary>
        /// v.XWZ = v.XZW reads (1, 3, 4) and writes 3 into W and 4 into Z, swapping the last two
        /// lanes to give (1, 2, 4, 3).
        /// </summary>
        public float3 XWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _w, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value.x;
                _w = value.y;
                _z = value.z;
            }
        }

        public float3 XWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_x, _w, _w);
            }
        }

        /// <summary>
        /// Y followed by X twice: (1, 2, 3, 4).YXX is (2, 1, 1).
        /// </summary>
        public float3 YXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _x, _x);
            }
        }

        public float3 YXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _x, _y);
            }
        }

        /// <summary>
        /// Setting YXZ from XYZ swaps X and Y and leaves Z and W: value (1, 2, 3) writes 1 into Y,
        /// 2 into X and 3 into Z, so (1, 2, 3, 4) becomes (2, 1, 3, 4).
        /// </summary>
        public float3 YXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _x, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value.x;
                _x = value.y;
                _z = value.z;
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (2, 1, 4); v.YXW = new float3(7, 8, 9) writes 7 into Y, 8 into
        /// X and 9 into W, giving (8, 7, 3, 9).
        /// </summary>
        public float3 YXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _x, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value.x;
                _x = value.y;
                _w = value.z;
            }
        }

        public float3 YYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _y, _x);
            }
        }

        /// <summary>
        /// Broadcasts Y into a float3: (2, 2, 2) for (1, 2, 3, 4).
        /// </summary>
        public float3 YYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _y, _y);
            }
        }

        public float3 YYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _y, _z);
            }
        }

        public float3 YYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _y, _w);
            }
        }

        /// <summary>
        /// Rotation: the setter writes value.x into Y, value.y into Z and value.z into X. v.YZX =
        /// v.XYZ on (1, 2, 3, 4) gives (3, 1, 2, 4), each of the first three components moving one
        /// slot right with wrap-around.
        /// </summary>
        public float3 YZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _z, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value.x;
                _z = value.y;
                _x = value.z;
            }
        }

        public float3 YZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _z, _y);
            }
        }

        public float3 YZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _z, _z);
            }
        }

        /// <summary>
        /// Reads or replaces the last three components with X untouched; the counterpart of XYZ at
        /// the other end of the vector.
        /// </summary>
        public float3 YZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _z, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value.x;
                _z = value.y;
                _w = value.z;
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (2, 4, 1). v.YWX = v.XYZ writes 1 into Y, 2 into W and 3 into
        /// X while Z keeps 3, giving (3, 1, 3, 2).
        /// </summary>
        public float3 YWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _w, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value.x;
                _w = value.y;
                _x = value.z;
            }
        }

        public float3 YWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _w, _y);
            }
        }

        /// <summary>
        /// Reads Y, W, Z, giving (2, 4, 3) for (1, 2, 3, 4); the setter writes those three lanes in
        /// that order.
        /// </summary>
        public float3 YWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _w, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value.x;
                _w = value.y;
                _z = value.z;
            }
        }

        public float3 YWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_y, _w, _w);
            }
        }

        public float3 ZXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _x, _x);
            }
        }

        /// <summary>
        /// Getter returns (Z, X, Y), which is (3, 1, 2) for (1, 2, 3, 4). Assigning v.ZXY = v.XYZ
        /// writes 1 into Z, 2 into X and 3 into Y, moving each of the first three components one
        /// slot left: (2, 3, 1, 4).
        /// </summary>
        public float3 ZXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _x, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value.x;
                _x = value.y;
                _y = value.z;
            }
        }

        public float3 ZXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _x, _z);
            }
        }

        /// <summary>
        /// v.ZXW = new float3(7, 8, 9) on (1, 2, 3, 4) writes 7 into Z, 8 into X and 9 into W,
        /// giving (8, 2, 7, 9).
        /// </summary>
        public float3 ZXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _x, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value.x;
                _x = value.y;
                _w = value.z;
            }
        }

        /// <summary>
        /// Reverses the first three: v.ZYX gives (Z, Y, X), and assigning v.ZYX = v.XYZ turns (1,
        /// 2, 3, 4) into (3, 2, 1, 4).
        /// </summary>
        public float3 ZYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _y, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value.x;
                _y = value.y;
                _x = value.z;
            }
        }

        public float3 ZYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _y, _y);
            }
        }

        public float3 ZYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _y, _z);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (3, 2, 4); the setter writes Z, Y and W and leaves X.
        /// </summary>
        public float3 ZYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _y, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value.x;
                _y = value.y;
                _w = value.z;
            }
        }

        public float3 ZZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _z, _x);
            }
        }

        public float3 ZZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _z, _y);
            }
        }

        /// <summary>
        /// Broadcasts Z into a float3, (3, 3, 3) for (1, 2, 3, 4); read-only.
        /// </summary>
        public float3 ZZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _z, _z);
            }
        }

        public float3 ZZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _z, _w);
            }
        }

        /// <summary>
        /// The setter maps value.x to Z, value.y to W and value.z to X; Y is the only slot it
        /// leaves alone.
        /// </summary>
        public float3 ZWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _w, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value.x;
                _w = value.y;
                _x = value.z;
            }
        }

        /// <summary>
        /// v.ZWY = v.XYZ on (1, 2, 3, 4) writes 1 into Z, 2 into W and 3 into Y, giving (1, 3, 1,
        /// 2).
        /// </summary>
        public float3 ZWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _w, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value.x;
                _w = value.y;
                _y = value.z;
            }
        }

        public float3 ZWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _w, _z);
            }
        }

        public float3 ZWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_z, _w, _w);
            }
        }

        public float3 WXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _x, _x);
            }
        }

        /// <summary>
        /// Puts W first: for (1, 2, 3, 4) the getter yields (4, 1, 2). Its setter writes W, X and Y
        /// and keeps Z.
        /// </summary>
        public float3 WXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _x, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value.x;
                _x = value.y;
                _y = value.z;
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (4, 1, 3); the setter sends value.x to W, value.y to X and
        /// value.z to Z.
        /// </summary>
        public float3 WXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _x, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value.x;
                _x = value.y;
                _z = value.z;
            }
        }

        public float3 WXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _x, _w);
            }
        }

        /// <summary>
        /// v.WYX = new float3(7, 8, 9) on (1, 2, 3, 4) writes 7 into W, 8 into Y and 9 into X,
        /// giving (9, 8, 3, 7).
        /// </summary>
        public float3 WYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _y, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value.x;
                _y = value.y;
                _x = value.z;
            }
        }

        public float3 WYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _y, _y);
            }
        }

        /// <summary>
        /// Reads W, Y, Z, giving (4, 2, 3) for (1, 2, 3, 4); X is neither read nor written.
        /// </summary>
        public float3 WYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _y, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value.x;
                _y = value.y;
                _z = value.z;
            }
        }

        public float3 WYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _y, _w);
            }
        }

        /// <summary>
        /// v.WZX = v.XYZ on (1, 2, 3, 4) writes 1 into W, 2 into Z and 3 into X while Y keeps 2,
        /// giving (3, 2, 2, 1).
        /// </summary>
        public float3 WZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _z, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value.x;
                _z = value.y;
                _x = value.z;
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (4, 3, 2); the setter writes value.x, value.y and value.z into
        /// W, Z and Y.
        /// </summary>
        public float3 WZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _z, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value.x;
                _z = value.y;
                _y = value.z;
            }
        }

        public float3 WZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _z, _z);
            }
        }

        public float3 WZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _z, _w);
            }
        }

        /// <summary>
        /// Doubles W and appends X: (1, 2, 3, 4).WWX is (4, 4, 1).
        /// </summary>
        public float3 WWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _w, _x);
            }
        }

        public float3 WWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _w, _y);
            }
        }

        public float3 WWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _w, _z);
            }
        }

        /// <summary>
        /// Broadcasts W into a float3; read-only like every swizzle with a repeated letter.
        /// </summary>
        public float3 WWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float3(_w, _w, _w);
            }
        }

        /// <summary>
        /// Four-letter swizzles return a full float4 reordering; XXXX broadcasts X, so (2, 5, 6,
        /// 7).XXXX is (2, 2, 2, 2). Only the 24 orderings that use each letter exactly once have
        /// setters, and each such setter undoes its getter.
        /// </summary>
        public float4 XXXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _x, _x);
            }
        }

        /// <summary>
        /// Three copies of X then Y: (1, 2, 3, 4).XXXY is (1, 1, 1, 2).
        /// </summary>
        public float4 XXXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _x, _y);
            }
        }

        public float4 XXXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _x, _z);
            }
        }

        public float4 XXXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _x, _w);
            }
        }

        public float4 XXYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _y, _x);
            }
        }

        public float4 XXYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _y, _y);
            }
        }

        public float4 XXYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _y, _z);
            }
        }

        public float4 XXYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _y, _w);
            }
        }

        public float4 XXZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _z, _x);
            }
        }

        public float4 XXZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _z, _y);
            }
        }

        public float4 XXZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _z, _z);
            }
        }

        /// <summary>
        /// Doubles X and keeps Z, W: (1, 2, 3, 4).XXZW is (1, 1, 3, 4).
        /// </summary>
        public float4 XXZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _z, _w);
            }
        }

        public float4 XXWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _w, _x);
            }
        }

        public float4 XXWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _w, _y);
            }
        }

        public float4 XXWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _w, _z);
            }
        }

        public float4 XXWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _x, _w, _w);
            }
        }

        public float4 XYXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _x, _x);
            }
        }

        /// <summary>
        /// Duplicates the XY pair into both halves: (1, 2, 3, 4) gives (1, 2, 1, 2).
        /// </summary>
        public float4 XYXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _x, _y);
            }
        }

        public float4 XYXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _x, _z);
            }
        }

        public float4 XYXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _x, _w);
            }
        }

        public float4 XYYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _y, _x);
            }
        }

        public float4 XYYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _y, _y);
            }
        }

        public float4 XYYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _y, _z);
            }
        }

        public float4 XYYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _y, _w);
            }
        }

        /// <summary>
        /// Copies X into the W slot of the result: (1, 2, 3, 4).XYZX is (1, 2, 3, 1).
        /// </summary>
        public float4 XYZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _z, _x);
            }
        }

        public float4 XYZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _z, _y);
            }
        }

        public float4 XYZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _z, _z);
            }
        }

        /// <summary>
        /// Identity swizzle: the getter equals a copy of this vector and the setter overwrites all
        /// four components, the same as assigning the whole struct.
        /// </summary>
        public float4 XYZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _z, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _y = value._y;
                _z = value._z;
                _w = value._w;
            }
        }

        /// <summary>
        /// (1, 2, 3, 4).XYWX is (1, 2, 4, 1); read-only because X appears twice.
        /// </summary>
        public float4 XYWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _w, _x);
            }
        }

        public float4 XYWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _w, _y);
            }
        }

        /// <summary>
        /// Swaps the last two on read: (1, 2, 3, 4) gives (1, 2, 4, 3). The setter writes value._z
        /// into W and value._w into Z, so v.XYWZ = v swaps Z and W in place.
        /// </summary>
        public float4 XYWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _w, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _y = value._y;
                _w = value._z;
                _z = value._w;
            }
        }

        public float4 XYWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _y, _w, _w);
            }
        }

        public float4 XZXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _x, _x);
            }
        }

        public float4 XZXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _x, _y);
            }
        }

        public float4 XZXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _x, _z);
            }
        }

        public float4 XZXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _x, _w);
            }
        }

        public float4 XZYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _y, _x);
            }
        }

        public float4 XZYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _y, _y);
            }
        }

        public float4 XZYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _y, _z);
            }
        }

        /// <summary>
        /// Assigning from itself swaps Y and Z: v.XZYW = v on (1, 2, 3, 4) writes 2 into Z and 3
        /// into Y, giving (1, 3, 2, 4).
        /// </summary>
        public float4 XZYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _y, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _z = value._y;
                _y = value._z;
                _w = value._w;
            }
        }

        public float4 XZZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _z, _x);
            }
        }

        public float4 XZZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _z, _y);
            }
        }

        public float4 XZZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _z, _z);
            }
        }

        public float4 XZZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _z, _w);
            }
        }

        public float4 XZWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _w, _x);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (1, 3, 4, 2). v.XZWY = v writes 1 into X, 2 into Z, 3 into W
        /// and 4 into Y, giving (1, 4, 2, 3).
        /// </summary>
        public float4 XZWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _w, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _z = value._y;
                _w = value._z;
                _y = value._w;
            }
        }

        public float4 XZWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _w, _z);
            }
        }

        public float4 XZWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _z, _w, _w);
            }
        }

        public float4 XWXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _x, _x);
            }
        }

        public float4 XWXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _x, _y);
            }
        }

        public float4 XWXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _x, _z);
            }
        }

        public float4 XWXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _x, _w);
            }
        }

        public float4 XWYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _y, _x);
            }
        }

        public float4 XWYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _y, _y);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (1, 4, 2, 3); the setter fed with v writes 2 into W, 3 into Y
        /// and 4 into Z, giving (1, 3, 4, 2).
        /// </summary>
        public float4 XWYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _y, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _w = value._y;
                _y = value._z;
                _z = value._w;
            }
        }

        public float4 XWYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _y, _w);
            }
        }

        public float4 XWZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _z, _x);
            }
        }

        /// <summary>
        /// Swaps Y and W: the getter of (1, 2, 3, 4) is (1, 4, 3, 2), and since that swap is its
        /// own inverse, v.XWZY = v also gives (1, 4, 3, 2).
        /// </summary>
        public float4 XWZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _z, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _x = value._x;
                _w = value._y;
                _z = value._z;
                _y = value._w;
            }
        }

        public float4 XWZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _z, _z);
            }
        }

        public float4 XWZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _z, _w);
            }
        }

        public float4 XWWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _w, _x);
            }
        }

        public float4 XWWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _w, _y);
            }
        }

        public float4 XWWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _w, _z);
            }
        }

        /// <summary>
        /// X followed by three copies of W: (1, 2, 3, 4).XWWW is (1, 4, 4, 4).
        /// </summary>
        public float4 XWWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_x, _w, _w, _w);
            }
        }

        /// <summary>
        /// Y followed by three copies of X: (1, 2, 3, 4).YXXX is (2, 1, 1, 1).
        /// </summary>
        public float4 YXXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _x, _x);
            }
        }

        public float4 YXXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _x, _y);
            }
        }

        public float4 YXXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _x, _z);
            }
        }

        public float4 YXXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _x, _w);
            }
        }

        public float4 YXYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _y, _x);
            }
        }

        public float4 YXYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _y, _y);
            }
        }

        public float4 YXYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _y, _z);
            }
        }

        public float4 YXYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _y, _w);
            }
        }

        public float4 YXZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _z, _x);
            }
        }

        public float4 YXZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _z, _y);
            }
        }

        public float4 YXZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _z, _z);
            }
        }

        /// <summary>
        /// Swaps X and Y when assigned from the vector itself: v.YXZW = v writes 1 into Y and 2
        /// into X, turning (1, 2, 3, 4) into (2, 1, 3, 4).
        /// </summary>
        public float4 YXZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _z, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _x = value._y;
                _z = value._z;
                _w = value._w;
            }
        }

        public float4 YXWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _w, _x);
            }
        }

        public float4 YXWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _w, _y);
            }
        }

        /// <summary>
        /// Swaps within both halves: (1, 2, 3, 4) reads as (2, 1, 4, 3), and as the mapping is its
        /// own inverse, v.YXWZ = v also gives (2, 1, 4, 3).
        /// </summary>
        public float4 YXWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _w, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _x = value._y;
                _w = value._z;
                _z = value._w;
            }
        }

        public float4 YXWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _x, _w, _w);
            }
        }

        public float4 YYXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _x, _x);
            }
        }

        public float4 YYXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _x, _y);
            }
        }

        public float4 YYXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _x, _z);
            }
        }

        public float4 YYXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _x, _w);
            }
        }

        public float4 YYYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _y, _x);
            }
        }

        /// <summary>
        /// Broadcasts Y into all four lanes, (2, 2, 2, 2) for (1, 2, 3, 4).
        /// </summary>
        public float4 YYYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _y, _y);
            }
        }

        public float4 YYYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _y, _z);
            }
        }

        public float4 YYYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _y, _w);
            }
        }

        public float4 YYZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _z, _x);
            }
        }

        public float4 YYZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _z, _y);
            }
        }

        public float4 YYZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _z, _z);
            }
        }

        public float4 YYZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _z, _w);
            }
        }

        public float4 YYWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _w, _x);
            }
        }

        public float4 YYWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _w, _y);
            }
        }

        public float4 YYWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _w, _z);
            }
        }

        public float4 YYWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _y, _w, _w);
            }
        }

        public float4 YZXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _x, _x);
            }
        }

        public float4 YZXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _x, _y);
            }
        }

        public float4 YZXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _x, _z);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (2, 3, 1, 4). v.YZXW = v writes 1 into Y, 2 into Z and 3 into
        /// X, giving (3, 1, 2, 4), so reading and assigning with the same vector rotate the first
        /// three lanes in opposite directions.
        /// </summary>
        public float4 YZXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _x, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _z = value._y;
                _x = value._z;
                _w = value._w;
            }
        }

        public float4 YZYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _y, _x);
            }
        }

        public float4 YZYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _y, _y);
            }
        }

        public float4 YZYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _y, _z);
            }
        }

        public float4 YZYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _y, _w);
            }
        }

        public float4 YZZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _z, _x);
            }
        }

        public float4 YZZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _z, _y);
            }
        }

        public float4 YZZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _z, _z);
            }
        }

        public float4 YZZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _z, _w);
            }
        }

        /// <summary>
        /// Rotation by one: the getter of (1, 2, 3, 4) is (2, 3, 4, 1). The setter is its inverse,
        /// so v.YZWX = v gives (4, 1, 2, 3), while v.YZWX = w.YZWX copies w unchanged.
        /// </summary>
        public float4 YZWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _w, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _z = value._y;
                _w = value._z;
                _x = value._w;
            }
        }

        public float4 YZWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _w, _y);
            }
        }

        public float4 YZWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _w, _z);
            }
        }

        public float4 YZWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _z, _w, _w);
            }
        }

        public float4 YWXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _x, _x);
            }
        }

        public float4 YWXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _x, _y);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (2, 4, 1, 3); v.YWXZ = v writes 1 into Y, 2 into W, 3 into X
        /// and 4 into Z, giving (3, 1, 4, 2).
        /// </summary>
        public float4 YWXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _x, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _w = value._y;
                _x = value._z;
                _z = value._w;
            }
        }

        public float4 YWXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _x, _w);
            }
        }

        public float4 YWYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _y, _x);
            }
        }

        public float4 YWYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _y, _y);
            }
        }

        public float4 YWYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _y, _z);
            }
        }

        public float4 YWYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _y, _w);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (2, 4, 3, 1); v.YWZX = v writes 1 into Y, 2 into W, 3 into Z
        /// and 4 into X, giving (4, 1, 3, 2).
        /// </summary>
        public float4 YWZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _z, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _y = value._x;
                _w = value._y;
                _z = value._z;
                _x = value._w;
            }
        }

        public float4 YWZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _z, _y);
            }
        }

        public float4 YWZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _z, _z);
            }
        }

        public float4 YWZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _z, _w);
            }
        }

        public float4 YWWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _w, _x);
            }
        }

        public float4 YWWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _w, _y);
            }
        }

        public float4 YWWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _w, _z);
            }
        }

        public float4 YWWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_y, _w, _w, _w);
            }
        }

        public float4 ZXXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _x, _x);
            }
        }

        public float4 ZXXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _x, _y);
            }
        }

        public float4 ZXXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _x, _z);
            }
        }

        public float4 ZXXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _x, _w);
            }
        }

        public float4 ZXYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _y, _x);
            }
        }

        public float4 ZXYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _y, _y);
            }
        }

        public float4 ZXYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _y, _z);
            }
        }

        /// <summary>
        /// Rotates the first three lanes right on read: (1, 2, 3, 4) gives (3, 1, 2, 4). The setter
        /// rotates the other way, so v.ZXYW = v yields (2, 3, 1, 4).
        /// </summary>
        public float4 ZXYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _y, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _x = value._y;
                _y = value._z;
                _w = value._w;
            }
        }

        public float4 ZXZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _z, _x);
            }
        }

        public float4 ZXZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _z, _y);
            }
        }

        public float4 ZXZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _z, _z);
            }
        }

        public float4 ZXZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _z, _w);
            }
        }

        public float4 ZXWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _w, _x);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (3, 1, 4, 2); v.ZXWY = v writes 1 into Z, 2 into X, 3 into W
        /// and 4 into Y, giving (2, 4, 1, 3).
        /// </summary>
        public float4 ZXWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _w, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _x = value._y;
                _w = value._z;
                _y = value._w;
            }
        }

        public float4 ZXWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _w, _z);
            }
        }

        public float4 ZXWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _x, _w, _w);
            }
        }

        public float4 ZYXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _x, _x);
            }
        }

        public float4 ZYXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _x, _y);
            }
        }

        public float4 ZYXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _x, _z);
            }
        }

        /// <summary>
        /// Reverses the first three and keeps W: the getter of (1, 2, 3, 4) is (3, 2, 1, 4); the
        /// mapping is its own inverse, so assigning v.ZYXW = v gives the same (3, 2, 1, 4).
        /// </summary>
        public float4 ZYXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _x, _w);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _y = value._y;
                _x = value._z;
                _w = value._w;
            }
        }

        public float4 ZYYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _y, _x);
            }
        }

        public float4 ZYYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _y, _y);
            }
        }

        public float4 ZYYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _y, _z);
            }
        }

        public float4 ZYYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _y, _w);
            }
        }

        public float4 ZYZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _z, _x);
            }
        }

        public float4 ZYZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _z, _y);
            }
        }

        public float4 ZYZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _z, _z);
            }
        }

        public float4 ZYZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _z, _w);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (3, 2, 4, 1); v.ZYWX = v writes 1 into Z, 2 into Y, 3 into W
        /// and 4 into X, giving (4, 2, 1, 3).
        /// </summary>
        public float4 ZYWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _w, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _y = value._y;
                _w = value._z;
                _x = value._w;
            }
        }

        public float4 ZYWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _w, _y);
            }
        }

        public float4 ZYWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _w, _z);
            }
        }

        public float4 ZYWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _y, _w, _w);
            }
        }

        public float4 ZZXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _x, _x);
            }
        }

        public float4 ZZXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _x, _y);
            }
        }

        public float4 ZZXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _x, _z);
            }
        }

        public float4 ZZXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _x, _w);
            }
        }

        public float4 ZZYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _y, _x);
            }
        }

        public float4 ZZYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _y, _y);
            }
        }

        public float4 ZZYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _y, _z);
            }
        }

        public float4 ZZYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _y, _w);
            }
        }

        public float4 ZZZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _z, _x);
            }
        }

        public float4 ZZZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _z, _y);
            }
        }

        /// <summary>
        /// Broadcasts Z into all four lanes, (3, 3, 3, 3) for (1, 2, 3, 4).
        /// </summary>
        public float4 ZZZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _z, _z);
            }
        }

        public float4 ZZZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _z, _w);
            }
        }

        public float4 ZZWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _w, _x);
            }
        }

        public float4 ZZWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _w, _y);
            }
        }

        public float4 ZZWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _w, _z);
            }
        }

        public float4 ZZWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _z, _w, _w);
            }
        }

        public float4 ZWXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _x, _x);
            }
        }

        /// <summary>
        /// Exchanges the halves: (1, 2, 3, 4) reads as (3, 4, 1, 2), and since swapping halves is
        /// its own inverse, v.ZWXY = v also yields (3, 4, 1, 2).
        /// </summary>
        public float4 ZWXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _x, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _w = value._y;
                _x = value._z;
                _y = value._w;
            }
        }

        public float4 ZWXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _x, _z);
            }
        }

        public float4 ZWXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _x, _w);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (3, 4, 2, 1); v.ZWYX = v writes 1 into Z, 2 into W, 3 into Y
        /// and 4 into X, giving (4, 3, 1, 2).
        /// </summary>
        public float4 ZWYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _y, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _z = value._x;
                _w = value._y;
                _y = value._z;
                _x = value._w;
            }
        }

        public float4 ZWYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _y, _y);
            }
        }

        public float4 ZWYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _y, _z);
            }
        }

        public float4 ZWYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _y, _w);
            }
        }

        public float4 ZWZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _z, _x);
            }
        }

        public float4 ZWZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _z, _y);
            }
        }

        public float4 ZWZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _z, _z);
            }
        }

        /// <summary>
        /// Duplicates the ZW pair into both halves: (1, 2, 3, 4) gives (3, 4, 3, 4).
        /// </summary>
        public float4 ZWZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _z, _w);
            }
        }

        public float4 ZWWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _w, _x);
            }
        }

        public float4 ZWWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _w, _y);
            }
        }

        public float4 ZWWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _w, _z);
            }
        }

        public float4 ZWWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_z, _w, _w, _w);
            }
        }

        /// <summary>
        /// W followed by three copies of X: (1, 2, 3, 4).WXXX is (4, 1, 1, 1).
        /// </summary>
        public float4 WXXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _x, _x);
            }
        }

        public float4 WXXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _x, _y);
            }
        }

        public float4 WXXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _x, _z);
            }
        }

        public float4 WXXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _x, _w);
            }
        }

        public float4 WXYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _y, _x);
            }
        }

        public float4 WXYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _y, _y);
            }
        }

        /// <summary>
        /// Rotation the other way from YZWX: (1, 2, 3, 4) reads as (4, 1, 2, 3). The setter writes
        /// value._x into W and then X, Y, Z in turn, so v.WXYZ = v gives (2, 3, 4, 1).
        /// </summary>
        public float4 WXYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _y, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _x = value._y;
                _y = value._z;
                _z = value._w;
            }
        }

        public float4 WXYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _y, _w);
            }
        }

        public float4 WXZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _z, _x);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (4, 1, 3, 2); v.WXZY = v writes 1 into W, 2 into X, 3 into Z
        /// and 4 into Y, giving (2, 4, 3, 1).
        /// </summary>
        public float4 WXZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _z, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _x = value._y;
                _z = value._z;
                _y = value._w;
            }
        }

        public float4 WXZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _z, _z);
            }
        }

        public float4 WXZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _z, _w);
            }
        }

        public float4 WXWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _w, _x);
            }
        }

        public float4 WXWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _w, _y);
            }
        }

        public float4 WXWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _w, _z);
            }
        }

        public float4 WXWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _x, _w, _w);
            }
        }

        public float4 WYXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _x, _x);
            }
        }

        public float4 WYXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _x, _y);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (4, 2, 1, 3); v.WYXZ = v writes 1 into W, 2 into Y, 3 into X
        /// and 4 into Z, giving (3, 2, 4, 1).
        /// </summary>
        public float4 WYXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _x, _z);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _y = value._y;
                _x = value._z;
                _z = value._w;
            }
        }

        public float4 WYXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _x, _w);
            }
        }

        public float4 WYYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _y, _x);
            }
        }

        public float4 WYYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _y, _y);
            }
        }

        public float4 WYYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _y, _z);
            }
        }

        public float4 WYYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _y, _w);
            }
        }

        /// <summary>
        /// Swaps X and W and keeps the middle: (1, 2, 3, 4) reads as (4, 2, 3, 1), and as the swap
        /// is its own inverse, v.WYZX = v also gives (4, 2, 3, 1).
        /// </summary>
        public float4 WYZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _z, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _y = value._y;
                _z = value._z;
                _x = value._w;
            }
        }

        public float4 WYZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _z, _y);
            }
        }

        public float4 WYZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _z, _z);
            }
        }

        public float4 WYZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _z, _w);
            }
        }

        public float4 WYWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _w, _x);
            }
        }

        public float4 WYWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _w, _y);
            }
        }

        public float4 WYWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _w, _z);
            }
        }

        public float4 WYWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _y, _w, _w);
            }
        }

        public float4 WZXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _x, _x);
            }
        }

        /// <summary>
        /// Getter of (1, 2, 3, 4) is (4, 3, 1, 2); v.WZXY = v writes 1 into W, 2 into Z, 3 into X
        /// and 4 into Y, giving (3, 4, 2, 1).
        /// </summary>
        public float4 WZXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _x, _y);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _z = value._y;
                _x = value._z;
                _y = value._w;
            }
        }

        public float4 WZXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _x, _z);
            }
        }

        public float4 WZXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _x, _w);
            }
        }

        /// <summary>
        /// Full reversal: (1, 2, 3, 4) reads as (4, 3, 2, 1); since reversal is its own inverse,
        /// v.WZYX = v also gives (4, 3, 2, 1).
        /// </summary>
        public float4 WZYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _y, _x);
            }
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            set
            {
                _w = value._x;
                _z = value._y;
                _y = value._z;
                _x = value._w;
            }
        }

        public float4 WZYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _y, _y);
            }
        }

        public float4 WZYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _y, _z);
            }
        }

        public float4 WZYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _y, _w);
            }
        }

        public float4 WZZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _z, _x);
            }
        }

        public float4 WZZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _z, _y);
            }
        }

        public float4 WZZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _z, _z);
            }
        }

        public float4 WZZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _z, _w);
            }
        }

        public float4 WZWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _w, _x);
            }
        }

        public float4 WZWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _w, _y);
            }
        }

        public float4 WZWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _w, _z);
            }
        }

        public float4 WZWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _z, _w, _w);
            }
        }

        /// <summary>
        /// Doubles W then doubles X: (1, 2, 3, 4).WWXX is (4, 4, 1, 1).
        /// </summary>
        public float4 WWXX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _x, _x);
            }
        }

        public float4 WWXY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _x, _y);
            }
        }

        public float4 WWXZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _x, _z);
            }
        }

        public float4 WWXW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _x, _w);
            }
        }

        public float4 WWYX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _y, _x);
            }
        }

        public float4 WWYY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _y, _y);
            }
        }

        public float4 WWYZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _y, _z);
            }
        }

        public float4 WWYW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _y, _w);
            }
        }

        public float4 WWZX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _z, _x);
            }
        }

        public float4 WWZY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _z, _y);
            }
        }

        public float4 WWZZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _z, _z);
            }
        }

        public float4 WWZW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _z, _w);
            }
        }

        /// <summary>
        /// Three copies of W then X: (1, 2, 3, 4).WWWX is (4, 4, 4, 1).
        /// </summary>
        public float4 WWWX
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _w, _x);
            }
        }

        public float4 WWWY
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _w, _y);
            }
        }

        public float4 WWWZ
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _w, _z);
            }
        }

        /// <summary>
        /// Broadcasts W into all four slots; read-only like every swizzle that repeats a letter.
        /// </summary>
        public float4 WWWW
        {
            [TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
            get
            {
                return new float4(_w, _w, _w, _w);
            }
        }

        /// <summary>
        /// Unary plus builds a new vector with the same four values, so +v and v compare equal
        /// whenever v has no NaN lane.
        /// </summary>
        public static float4 operator +(float4 vector)
        {
            return new float4(vector._x, vector._y, vector._z, vector._w);
        }

        /// <summary>
        /// Negates each lane by flipping its sign, so 0 becomes -0 and NaN stays NaN; gives the
        /// same values as Negate().
        /// </summary>
        public static float4 operator -(float4 vector)
        {
            return new float4(-vector._x, -vector._y, -vector._z, -vector._w);
        }

        /// <summary>
        /// Component-wise sum. Each lane is an independent float addition, so overflow in one lane
        /// yields infinity there without touching the others: (3e38, 1, 1, 1) + (3e38, 1, 1, 1) is
        /// (+Infinity, 2, 2, 2).
        /// </summary>
        public static float4 operator +(float4 vector1, float4 vector2)
        {
            return new float4(vector1._x + vector2._x, vector1._y + vector2._y, vector1._z + vector2._z, vector1._w + vector2._w);
        }

        /// <summary>
        /// Subtracts lane by lane with vector1 on the left: (5, 5, 5, 5) - (1, 2, 3, 4) is (4, 3,
        /// 2, 1).
        /// </summary>
        public static float4 operator -(float4 vector1, float4 vector2)
        {
            return new float4(vector1._x - vector2._x, vector1._y - vector2._y, vector1._z - vector2._z, vector1._w - vector2._w);
        }

        /// <summary>
        /// Component-wise product, not a dot or cross product: (1, 2, 3, 4) * (2, 2, 2, 2) is (2,
        /// 4, 6, 8). Use Dot for the scalar product.
        /// </summary>
        public static float4 operator *(float4 vector1, float4 vector2)
        {
            return new float4(vector1._x * vector2._x, vector1._y * vector2._y, vector1._z * vector2._z, vector1._w * vector2._w);
        }

        /// <summary>
        /// Component-wise quotient following IEEE float rules, with no exception for zero divisors:
        /// (1, -1, 0, 2) / (0, 0, 0, 4) gives (+Infinity, -Infinity, NaN, 0.5).
        /// </summary>
        public static float4 operator /(float4 vector1, float4 vector2)
        {
            return new float4(vector1._x / vector2._x, vector1._y / vector2._y, vector1._z / vector2._z, vector1._w / vector2._w);
        }

        /// <summary>
        /// Adds the scalar to every lane: (1, 2, 3, 4) + 1 is (2, 3, 4, 5).
        /// </summary>
        public static float4 operator +(float4 vector, float scalar)
        {
            return new float4(vector._x + scalar, vector._y + scalar, vector._z + scalar, vector._w + scalar);
        }

        /// <summary>
        /// Subtracts the scalar from every lane: (1, 2, 3, 4) - 1 is (0, 1, 2, 3).
        /// </summary>
        public static float4 operator -(float4 vector, float scalar)
        {
            return new float4(vector._x - scalar, vector._y - scalar, vector._z - scalar, vector._w - scalar);
        }

        /// <summary>
        /// Uniform scale: (1, 2, 3, 4) * 0.5f is (0.5, 1, 1.5, 2).
        /// </summary>
        public static float4 operator *(float4 vector, float scalar)
        {
            return new float4(vector._x * scalar, vector._y * scalar, vector._z * scalar, vector._w * scalar);
        }

        /// <summary>
        /// Divides each lane by the same scalar; a zero scalar turns nonzero lanes into signed
        /// infinities and zero lanes into NaN rather than throwing.
        /// </summary>
        public static float4 operator /(float4 vector, float scalar)
        {
            return new float4(vector._x / scalar, vector._y / scalar, vector._z / scalar, vector._w / scalar);
        }

        /// <summary>
        /// Scalar on the left; float addition is commutative, so this matches vector + scalar lane
        /// for lane.
        /// </summary>
        public static float4 operator +(float scalar, float4 vector)
        {
            return new float4(scalar + vector._x, scalar + vector._y, scalar + vector._z, scalar + vector._w);
        }

        /// <summary>
        /// Scalar on the left subtracts each component from the scalar, so 10 - (1, 2, 3, 4) is (9,
        /// 8, 7, 6), whereas (1, 2, 3, 4) - 10 is (-9, -8, -7, -6).
        /// </summary>
        public static float4 operator -(float scalar, float4 vector)
        {
            return new float4(scalar - vector._x, scalar - vector._y, scalar - vector._z, scalar - vector._w);
        }

        /// <summary>
        /// Scalar on the left; gives the same values as vector * scalar.
        /// </summary>
        public static float4 operator *(float scalar, float4 vector)
        {
            return new float4(scalar * vector._x, scalar * vector._y, scalar * vector._z, scalar * vector._w);
        }

        /// <summary>
        /// Divides the scalar by each component, a scaled reciprocal: 1 / (2, 4, 0.5, 0) is (0.5,
        /// 0.25, 2, +Infinity).
        /// </summary>
        public static float4 operator /(float scalar, float4 vector)
        {
            return new float4(scalar / vector._x, scalar / vector._y, scalar / vector._z, scalar / vector._w);
        }

        /// <summary>
        /// Per-lane minimum built as !(a &lt; b) ? b : a. When the comparison fails because either
        /// value is NaN, the argument wins: a NaN lane in this with 5 in vector2 gives 5, while 5
        /// in this with NaN in vector2 gives NaN. On ties the argument's value is returned.
        /// </summary>
        public float4 Min(float4 vector2)
        {
            return new float4((!(_x < vector2._x)) ? vector2._x : _x, (!(_y < vector2._y)) ? vector2._y : _y, (!(_z < vector2._z)) ? vector2._z : _z, (!(_w < vector2._w)) ? vector2._w : _w);
        }

        /// <summary>
        /// Caps each lane at scalar: (1, 5, 3, 9).Min(4) is (1, 4, 3, 4). A NaN lane fails the
        /// comparison and becomes scalar.
        /// </summary>
        public float4 Min(float scalar)
        {
            return new float4((!(_x < scalar)) ? scalar : _x, (!(_y < scalar)) ? scalar : _y, (!(_z < scalar)) ? scalar : _z, (!(_w < scalar)) ? scalar : _w);
        }

        /// <summary>
        /// Per-lane maximum with the same shape as Min: the argument's value is taken on ties and
        /// whenever a NaN makes the &gt; test false, so (1, 5, 3, 9).Max((2, 2, 2, 2)) is (2, 5, 3,
        /// 9).
        /// </summary>
        public float4 Max(float4 vector2)
        {
            return new float4((!(_x > vector2._x)) ? vector2._x : _x, (!(_y > vector2._y)) ? vector2._y : _y, (!(_z > vector2._z)) ? vector2._z : _z, (!(_w > vector2._w)) ? vector2._w : _w);
        }

        /// <summary>
        /// Floors each lane at scalar: (-1, 5, 0, 9).Max(0) is (0, 5, 0, 9); a NaN lane becomes
        /// scalar.
        /// </summary>
        public float4 Max(float scalar)
        {
            return new float4((!(_x > scalar)) ? scalar : _x, (!(_y > scalar)) ? scalar : _y, (!(_z > scalar)) ? scalar : _z, (!(_w > scalar)) ? scalar : _w);
        }

        /// <summary>
        /// Method form of the + operator with this instance as the left operand; the arithmetic is
        /// identical.
        /// </summary>
        public float4 Add(float4 vector2)
        {
            return new float4(_x + vector2._x, _y + vector2._y, _z + vector2._z, _w + vector2._w);
        }

        /// <summary>
        /// Method form of vector + scalar.
        /// </summary>
        public float4 Add(float scalar)
        {
            return new float4(_x + scalar, _y + scalar, _z + scalar, _w + scalar);
        }

        /// <summary>
        /// Computes this minus vector2, the same as this - vector2; IsClose with an epsilon uses it
        /// to get the per-lane difference.
        /// </summary>
        public float4 Subtract(float4 vector2)
        {
            return new float4(_x - vector2._x, _y - vector2._y, _z - vector2._z, _w - vector2._w);
        }

        /// <summary>
        /// Method form of vector - scalar, so (1, 2, 3, 4).Subtract(1) is (0, 1, 2, 3).
        /// </summary>
        public float4 Subtract(float scalar)
        {
            return new float4(_x - scalar, _y - scalar, _z - scalar, _w - scalar);
        }

        /// <summary>
        /// Component-wise product, the same as the * operator between two float4 values.
        /// </summary>
        public float4 Multiply(float4 vector2)
        {
            return new float4(_x * vector2._x, _y * vector2._y, _z * vector2._z, _w * vector2._w);
        }

        /// <summary>
        /// Uniform scale, the same as vector * scalar.
        /// </summary>
        public float4 Multiply(float scalar)
        {
            return new float4(_x * scalar, _y * scalar, _z * scalar, _w * scalar);
        }

        /// <summary>
        /// Component-wise quotient; zero lanes in vector2 give infinities or NaN exactly as the /
        /// operator does.
        /// </summary>
        public float4 Divide(float4 vector2)
        {
            return new float4(_x / vector2._x, _y / vector2._y, _z / vector2._z, _w / vector2._w);
        }

        /// <summary>
        /// Divides every lane by scalar, matching vector / scalar.
        /// </summary>
        public float4 Divide(float scalar)
        {
            return new float4(_x / scalar, _y / scalar, _z / scalar, _w / scalar);
        }

        /// <summary>
        /// Computes this * vector2 + vector3 lane by lane as a multiply followed by an add: (1, 2,
        /// 3, 4).MultiplyAdd((2, 2, 2, 2), (1, 1, 1, 1)) is (3, 5, 7, 9).
        /// </summary>
        public float4 MultiplyAdd(float4 vector2, float4 vector3)
        {
            return new float4(_x * vector2._x + vector3._x, _y * vector2._y + vector3._y, _z * vector2._z + vector3._z, _w * vector2._w + vector3._w);
        }

        /// <summary>
        /// Per-lane scale followed by one shared offset: (1, 2, 3, 4).MultiplyAdd((2, 2, 2, 2), 1)
        /// is (3, 5, 7, 9).
        /// </summary>
        public float4 MultiplyAdd(float4 vector2, float scalar3)
        {
            return new float4(_x * vector2._x + scalar3, _y * vector2._y + scalar3, _z * vector2._z + scalar3, _w * vector2._w + scalar3);
        }

        /// <summary>
        /// Uniform scale followed by a per-lane offset; with scalar2 = 0.5 and vector3 = (0.5, 0.5,
        /// 0.5, 0.5) each lane in [-1, 1] maps onto [0, 1].
        /// </summary>
        public float4 MultiplyAdd(float scalar2, float4 vector3)
        {
            return new float4(_x * scalar2 + vector3._x, _y * scalar2 + vector3._y, _z * scalar2 + vector3._z, _w * scalar2 + vector3._w);
        }

        /// <summary>
        /// Affine map with one scale and one offset for every lane: (0, 1, 2, 3).MultiplyAdd(2, 1)
        /// is (1, 3, 5, 7).
        /// </summary>
        public float4 MultiplyAdd(float scalar2, float scalar3)
        {
            return new float4(_x * scalar2 + scalar3, _y * scalar2 + scalar3, _z * scalar2 + scalar3, _w * scalar2 + scalar3);
        }

        /// <summary>
        /// Squared Euclidean length over all four lanes, with no square root; for (1, 2, 2, 4) it
        /// is 1 + 4 + 4 + 16 = 25. Compare it with a squared threshold to avoid taking a root.
        /// </summary>
        public float LengthSquared()
        {
            return _x * _x + _y * _y + _z * _z + _w * _w;
        }

        public float Norm1()
        {
            return 1f / 3f * (Math.Abs(_x) + Math.Abs(_y) + Math.Abs(_z));
        }

        /// <summary>
        /// Method form of unary minus; zero lanes become -0.
        /// </summary>
        public float4 Negate()
        {
            return new float4(-_x, -_y, -_z, -_w);
        }

        /// <summary>
        /// Applies Math.Abs to each lane; -Infinity becomes +Infinity and NaN stays NaN. IsClose
        /// with an epsilon relies on it to turn signed differences into distances.
        /// </summary>
        public float4 Abs()
        {
            return new float4(Math.Abs(_x), Math.Abs(_y), Math.Abs(_z), Math.Abs(_w));
        }

        /// <summary>
        /// Each lane is widened to double, passed to Math.Acos and narrowed back to float. Results
        /// are radians in [0, π]; a lane outside [-1, 1] becomes NaN without affecting the others.
        /// </summary>
        public float4 Acos()
        {
            return new float4((float)Math.Acos(_x), (float)Math.Acos(_y), (float)Math.Acos(_z), (float)Math.Acos(_w));
        }

        /// <summary>
        /// Arcsine per lane in radians within [-π/2, π/2]; lanes outside [-1, 1] give NaN.
        /// </summary>
        public float4 Asin()
        {
            return new float4((float)Math.Asin(_x), (float)Math.Asin(_y), (float)Math.Asin(_z), (float)Math.Asin(_w));
        }

        /// <summary>
        /// Arctangent per lane in radians within [-π/2, π/2]; defined for every finite input, so no
        /// lane turns NaN unless it already was.
        /// </summary>
        public float4 Atan()
        {
            return new float4((float)Math.Atan(_x), (float)Math.Atan(_y), (float)Math.Atan(_z), (float)Math.Atan(_w));
        }

        /// <summary>
        /// This vector supplies the y arguments and the parameter the x arguments, lane by lane, so
        /// each result is the angle of the point (x lane, this lane). For this = 1 and x = -1 in a
        /// lane the result is about 2.356 (3π/4), a quadrant that Atan alone cannot give.
        /// </summary>
        public float4 Atan2(float4 x)
        {
            return new float4((float)Math.Atan2(_x, x._x), (float)Math.Atan2(_y, x._y), (float)Math.Atan2(_z, x._z), (float)Math.Atan2(_w, x._w));
        }

        /// <summary>
        /// Same as the vector overload with one shared x for all four lanes: (1, -1, 0, 1).Atan2(1)
        /// gives about (0.785, -0.785, 0, 0.785).
        /// </summary>
        public float4 Atan2(float x)
        {
            return new float4((float)Math.Atan2(_x, x), (float)Math.Atan2(_y, x), (float)Math.Atan2(_z, x), (float)Math.Atan2(_w, x));
        }

        /// <summary>
        /// Rounds each lane toward positive infinity: (1.2, -1.2, 2, 3.5) gives (2, -1, 2, 4).
        /// </summary>
        public float4 Ceiling()
        {
            return new float4((float)Math.Ceiling(_x), (float)Math.Ceiling(_y), (float)Math.Ceiling(_z), (float)Math.Ceiling(_w));
        }

        /// <summary>
        /// Cosine per lane with angles in radians, computed in double and narrowed to float.
        /// </summary>
        public float4 Cos()
        {
            return new float4((float)Math.Cos(_x), (float)Math.Cos(_y), (float)Math.Cos(_z), (float)Math.Cos(_w));
        }

        /// <summary>
        /// Hyperbolic cosine grows fast: Math.Cosh(90) is about 6.1e38, finite as a double but
        /// above float's range, so that lane becomes +Infinity after the cast.
        /// </summary>
        public float4 Cosh()
        {
            return new float4((float)Math.Cosh(_x), (float)Math.Cosh(_y), (float)Math.Cosh(_z), (float)Math.Cosh(_w));
        }

        /// <summary>
        /// Computed in double then narrowed, so a lane above about 88.7 is finite in double but
        /// becomes +Infinity when cast to float; large negative lanes go to 0.
        /// </summary>
        public float4 Exp()
        {
            return new float4((float)Math.Exp(_x), (float)Math.Exp(_y), (float)Math.Exp(_z), (float)Math.Exp(_w));
        }

        /// <summary>
        /// Rounds each lane toward negative infinity: (1.7, -1.7, 2, -2) gives (1, -2, 2, -2).
        /// </summary>
        public float4 Floor()
        {
            return new float4((float)Math.Floor(_x), (float)Math.Floor(_y), (float)Math.Floor(_z), (float)Math.Floor(_w));
        }

        /// <summary>
        /// Natural logarithm per lane: a zero lane gives -Infinity and a negative lane gives NaN.
        /// </summary>
        public float4 Log()
        {
            return new float4((float)Math.Log(_x), (float)Math.Log(_y), (float)Math.Log(_z), (float)Math.Log(_w));
        }

        /// <summary>
        /// Math.Log(a, b) gives the base-b logarithm of a, with each lane of this as a and the
        /// matching lane of newBase as b: this = 8 with newBase = 2 gives 3. A base of 1 or a
        /// negative base yields NaN for that lane.
        /// </summary>
        public float4 Log(float4 newBase)
        {
            return new float4((float)Math.Log(_x, newBase._x), (float)Math.Log(_y, newBase._y), (float)Math.Log(_z, newBase._z), (float)Math.Log(_w, newBase._w));
        }

        /// <summary>
        /// One base for every lane: (1, 2, 8, 16).Log(2) is (0, 1, 3, 4).
        /// </summary>
        public float4 Log(float newBase)
        {
            return new float4((float)Math.Log(_x, newBase), (float)Math.Log(_y, newBase), (float)Math.Log(_z, newBase), (float)Math.Log(_w, newBase));
        }

        /// <summary>
        /// Base-10 logarithm per lane: (1, 10, 1000, 0.1) gives (0, 1, 3, -1) up to float rounding.
        /// </summary>
        public float4 Log10()
        {
            return new float4((float)Math.Log10(_x), (float)Math.Log10(_y), (float)Math.Log10(_z), (float)Math.Log10(_w));
        }

        /// <summary>
        /// Raises each lane to the matching exponent in double precision; a negative base with a
        /// non-integer exponent, such as -8 raised to 1/3, gives NaN rather than -2.
        /// </summary>
        public float4 Pow(float4 y)
        {
            return new float4((float)Math.Pow(_x, y._x), (float)Math.Pow(_y, y._y), (float)Math.Pow(_z, y._z), (float)Math.Pow(_w, y._w));
        }

        /// <summary>
        /// One exponent for all lanes: (1, 2, 3, 4).Pow(2) is (1, 4, 9, 16).
        /// </summary>
        public float4 Pow(float y)
        {
            return new float4((float)Math.Pow(_x, y), (float)Math.Pow(_y, y), (float)Math.Pow(_z, y), (float)Math.Pow(_w, y));
        }

        /// <summary>
        /// Each lane goes through Math.Round(double), which rounds halves to the nearest even
        /// integer, so (0.5, 1.5, 2.5, -2.5) gives (0, 2, 2, -2).
        /// </summary>
        public float4 Round()
        {
            return new float4((float)Math.Round(_x), (float)Math.Round(_y), (float)Math.Round(_z), (float)Math.Round(_w));
        }

        /// <summary>
        /// Math.Sign returns an int of -1, 0 or 1 that is converted back to float, so (-3, 0, 2,
        /// -0) gives (-1, 0, 1, 0). Math.Sign throws ArithmeticException for NaN, so a NaN in any
        /// lane makes the whole call throw.
        /// </summary>
        public float4 Sign()
        {
            return new float4((float)Math.Sign(_x), (float)Math.Sign(_y), (float)Math.Sign(_z), (float)Math.Sign(_w));
        }

        /// <summary>
        /// Sine per lane with angles in radians.
        /// </summary>
        public float4 Sin()
        {
            return new float4((float)Math.Sin(_x), (float)Math.Sin(_y), (float)Math.Sin(_z), (float)Math.Sin(_w));
        }

        /// <summary>
        /// Hyperbolic sine per lane; like Cosh, magnitudes above about 89 overflow to a signed
        /// infinity once narrowed to float.
        /// </summary>
        public float4 Sinh()
        {
            return new float4((float)Math.Sinh(_x), (float)Math.Sinh(_y), (float)Math.Sinh(_z), (float)Math.Sinh(_w));
        }

        /// <summary>
        /// Square root per lane; a negative lane gives NaN instead of throwing.
        /// </summary>
        public float4 Sqrt()
        {
            return new float4((float)Math.Sqrt(_x), (float)Math.Sqrt(_y), (float)Math.Sqrt(_z), (float)Math.Sqrt(_w));
        }

        /// <summary>
        /// Tangent per lane in radians; near odd multiples of π/2 the results become very large in
        /// magnitude.
        /// </summary>
        public float4 Tan()
        {
            return new float4((float)Math.Tan(_x), (float)Math.Tan(_y), (float)Math.Tan(_z), (float)Math.Tan(_w));
        }

        /// <summary>
        /// Hyperbolic tangent per lane; results stay within [-1, 1] and large inputs settle at ±1.
        /// </summary>
        public float4 Tanh()
        {
            return new float4((float)Math.Tanh(_x), (float)Math.Tanh(_y), (float)Math.Tanh(_z), (float)Math.Tanh(_w));
        }

        /// <summary>
        /// Drops the fractional part toward zero: (2.7, -2.7, 0.5, -0.5) gives (2, -2, 0, 0) in
        /// value.
        /// </summary>
        public float4 Truncate()
        {
            return new float4((float)Math.Truncate(_x), (float)Math.Truncate(_y), (float)Math.Truncate(_z), (float)Math.Truncate(_w));
        }

        /// <summary>
        /// Per-lane 1 / component, the same as 1 / vector; a zero lane gives +Infinity or -Infinity
        /// by its sign.
        /// </summary>
        public float4 Reciprocal()
        {
            return new float4(1f / _x, 1f / _y, 1f / _z, 1f / _w);
        }

        /// <summary>
        /// Linear interpolation with a separate t per lane, computed as a + (b - a) * t. Lanes can
        /// move at different rates: from (0, 0, 0, 0) to (10, 10, 10, 10) with t = (0, 0.5, 1, 2)
        /// the result is (0, 5, 10, 20).
        /// </summary>
        public float4 Lerp(float4 vector2, float4 t)
        {
            float x = _x + (vector2._x - _x) * t._x;
            float y = _y + (vector2._y - _y) * t._y;
            float z = _z + (vector2._z - _z) * t._z;
            float w = _w + (vector2._w - _w) * t._w;
            return new float4(x, y, z, w);
        }

        /// <summary>
        /// Single-t interpolation: t = 0 returns this and values outside [0, 1] extrapolate, so
        /// from (0, 0, 0, 0) to (10, 20, 30, 40) with t = 1.5 gives (15, 30, 45, 60). At t = 1 the
        /// result is computed as a + (b - a), which can differ from b in the last bit.
        /// </summary>
        public float4 Lerp(float4 vector2, float t)
        {
            float x = _x + (vector2._x - _x) * t;
            float y = _y + (vector2._y - _y) * t;
            float z = _z + (vector2._z - _z) * t;
            float w = _w + (vector2._w - _w) * t;
            return new float4(x, y, z, w);
        }

        /// <summary>
        /// Per-lane clamp against its own bounds. min is tested first, so when a lane of min
        /// exceeds the matching lane of max, values below min return min and all others return max.
        /// A NaN lane fails both comparisons and passes through unchanged.
        /// </summary>
        public float4 Clamp(float4 min, float4 max)
        {
            float x = ((_x < min._x) ? min._x : ((!(_x > max._x)) ? _x : max._x));
            float y = ((_y < min._y) ? min._y : ((!(_y > max._y)) ? _y : max._y));
            float z = ((_z < min._z) ? min._z : ((!(_z > max._z)) ? _z : max._z));
            float w = ((_w < min._w) ? min._w : ((!(_w > max._w)) ? _w : max._w));
            return new float4(x, y, z, w);
        }

        /// <summary>
        /// Shared bounds for every lane: (-1, 0.5, 2, 7).Clamp(0, 1) is (0, 0.5, 1, 1). With min
        /// greater than max each lane returns min or max: Clamp(5, 2) maps 3 to 5 and 7 to 2.
        /// </summary>
        public float4 Clamp(float min, float max)
        {
            float x = ((_x < min) ? min : ((!(_x > max)) ? _x : max));
            float y = ((_y < min) ? min : ((!(_y > max)) ? _y : max));
            float z = ((_z < min) ? min : ((!(_z > max)) ? _z : max));
            float w = ((_w < min) ? min : ((!(_w > max)) ? _w : max));
            return new float4(x, y, z, w);
        }

        /// <summary>
        /// Clamps every lane to [0, 1], the same as Clamp(0f, 1f): (-0.5, 0.25, 1.5, 1) gives (0,
        /// 0.25, 1, 1). NaN lanes survive because both comparisons are false for them.
        /// </summary>
        public float4 Saturate()
        {
            float x = ((_x < 0f) ? 0f : ((!(_x > 1f)) ? _x : 1f));
            float y = ((_y < 0f) ? 0f : ((!(_y > 1f)) ? _y : 1f));
            float z = ((_z < 0f) ? 0f : ((!(_z > 1f)) ? _z : 1f));
            float w = ((_w < 0f) ? 0f : ((!(_w > 1f)) ? _w : 1f));
            return new float4(x, y, z, w);
        }

        /// <summary>
        /// Four-lane dot product, W included: (1, 2, 3, 4).Dot((1, 1, 1, 1)) is 10, the same as
        /// (this * vector2).Sum().
        /// </summary>
        public float Dot(float4 vector2)
        {
            return _x * vector2._x + _y * vector2._y + _z * vector2._z + _w * vector2._w;
        }

        /// <summary>
        /// Adds the lanes left to right; (1, 2, 3, 4).Sum() is 10.
        /// </summary>
        public float Sum()
        {
            return _x + _y + _z + _w;
        }

        /// <summary>
        /// Calls IsClose on each component's float value, X first, and returns true only if all
        /// four calls do; &amp;&amp; stops at the first lane that fails.
        /// </summary>
        public bool IsClose(float4 vector2)
        {
            return X.IsClose(vector2.X) && Y.IsClose(vector2.Y) && Z.IsClose(vector2.Z) && W.IsClose(vector2.W);
        }

        /// <summary>
        /// Absolute tolerance: |this - vector2| is computed per lane and each must be strictly
        /// below epsilon, so (1, 2, 3, 4) against (1.05, 2, 3, 4) with epsilon 0.1 is true. epsilon
        /// = 0 never matches, even identical vectors, and a NaN or infinite difference in any lane
        /// gives false.
        /// </summary>
        public bool IsClose(float4 vector2, float epsilon)
        {
            float4 @float = Subtract(vector2).Abs();
            return @float.X < epsilon && @float.Y < epsilon && @float.Z < epsilon && @float.W < epsilon;
        }

        /// <summary>
        /// Exact float comparison per lane: NaN never compares equal, even to itself, while 0 and
        /// -0 compare equal. Equals differs for NaN, so v == v and v.Equals(v) disagree when v
        /// holds a NaN.
        /// </summary>
        public static bool operator ==(float4 vector1, float4 vector2)
        {
            return vector1._x == vector2._x && vector1._y == vector2._y && vector1._z == vector2._z && vector1._w == vector2._w;
        }

        /// <summary>
        /// Defined as the negation of ==, so any NaN lane makes v != v true.
        /// </summary>
        public static bool operator !=(float4 vector1, float4 vector2)
        {
            return !(vector1 == vector2);
        }

        /// <summary>
        /// Uses float.Equals per lane, which unlike == reports NaN equal to NaN, so a vector
        /// holding NaN equals itself here and can be found again as a dictionary key. X, Y and Z
        /// are checked first and W only if they all match.
        /// </summary>
        public static bool Equals(float4 vector1, float4 vector2)
        {
            if (vector1._x.Equals(vector2._x) && vector1._y.Equals(vector2._y) && vector1._z.Equals(vector2._z))
            {
                return vector1._w.Equals(vector2._w);
            }
            return false;
        }

        /// <summary>
        /// Returns false for null or for any boxed value that is not a float4; otherwise unboxes a
        /// copy and compares it with the static Equals, so the NaN rule of float.Equals applies.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null || !(o is float4))
            {
                return false;
            }
            float4 value = (float4)o;
            return Equals(this, value);
        }

        /// <summary>
        /// Typed overload; taking a float4 directly avoids boxing the argument that the object
        /// overload needs.
        /// </summary>
        public bool Equals(float4 value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// XOR of the four lane hashes; vectors that Equals reports equal get equal hashes whenever
        /// their lane hashes match. XOR ignores order, so (1, 2, 3, 4) and (4, 3, 2, 1) share a
        /// hash while Equals still tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return _x.GetHashCode() ^ _y.GetHashCode() ^ _z.GetHashCode() ^ _w.GetHashCode();
        }

        /// <summary>
        /// Reads exactly four numbers in x, y, z, w order from source, using TokenizerHelper2 for
        /// the tokens and Convert.ToSingle for each value. Convert.ToSingle throws FormatException
        /// when a token is not a number.
        /// </summary>
        public static float4 Parse(string source)
        {
            // Parsing uses the invariant culture for both the tokenizer and the number conversion
            // whatever the current culture, so "1.5" always means one and a half.
            IFormatProvider invariantCulture = CultureInfo.InvariantCulture;
            TokenizerHelper2 tokenizerHelper = new TokenizerHelper2(source, invariantCulture);
            // The first token is fetched into s before the constructor call; C# evaluates the
            // remaining three arguments left to right, so the tokens still map to y, z and w in
            // order.
            string s = tokenizerHelper.NextTokenRequired();
            float4 result = new float4(Convert.ToSingle(s, invariantCulture), Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture), Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture), Convert.ToSingle(tokenizerHelper.NextTokenRequired(), invariantCulture));
            // Called only after all four tokens have been converted; an exception from an earlier
            // conversion skips it.
            tokenizerHelper.LastTokenRequired();
            return result;
        }

        /// <summary>
        /// No format and no provider: string.Format with a null provider formats the numbers with
        /// the current culture, and the separator comes from
        /// TokenizerHelper2.GetNumericListSeparator(null).
        /// </summary>
        public override string ToString()
        {
            return ConvertToString(null, null);
        }

        /// <summary>
        /// Uses the given provider for both the separator and the numbers; passing
        /// CultureInfo.InvariantCulture produces number text in the same culture that Parse reads.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        /// <summary>
        /// Explicit interface implementation, reached through IFormattable, for instance when
        /// composite formatting or string interpolation supplies a format such as "F2"; that format
        /// then applies to every component.
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        /// <summary>
        /// Builds a composite format string at run time with the separator as argument 0 and the
        /// components as arguments 1 to 4, giving x, separator, y, separator, z, separator, w. With
        /// format "F2" the pattern is "{1:F2}{0}{2:F2}{0}{3:F2}{0}{4:F2}", so each of the four
        /// values prints with two decimals.
        /// </summary>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // The separator is fetched from the same provider that formats the numbers.
            char numericListSeparator = TokenizerHelper2.GetNumericListSeparator(provider);
            return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + "}", numericListSeparator, _x, _y, _z, _w);
        }
    }
}
