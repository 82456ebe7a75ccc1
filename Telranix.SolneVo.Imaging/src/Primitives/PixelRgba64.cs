/*
 * Stores a pixel as four unsigned 16-bit channels, with alpha set to 65535 by every constructor.
 * Each arithmetic operator and named helper promotes the channels to int, or to long for scaled
 * products, and returns a PixelRgba128i, so sums and differences can leave [0, 65535] without
 * wrapping. The mixed-operand overloads accept a PixelRgba128i on either side, so a widened result
 * can be combined with another pixel of this type directly. Getting back to this type goes through
 * PixelRgba128i's explicit cast, which clamps. Alpha does not enter arithmetic, equality, hashing
 * or text output.
 */
using System;
using System.Runtime;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.Primitives
{
	/// <summary>
	/// 64 bit pixel defined by 4 16-bit words
	/// </summary>
	/// <remarks>
	/// This class is used to represent pixel using linear color space and value range RGB: [0, 65535]
	/// It is not like RGB32 or YUV24, this kind of pixel does not have a direct representation in memory
	/// </remarks>
	public struct PixelRgba64 : IFormattable
    {
        internal ushort _r;
        internal ushort _g;
		internal ushort _b;
		/// <summary>
		/// It can be set through A, but none of the operators in this struct read it.
		/// </summary>
		internal ushort _a;

		public static PixelRgba64 Black
		{
			get
			{
				return _black;
			}
		}

		public static PixelRgba64 White
		{
			get
			{
				return _white;
			}
		}

		public ushort R
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return _r; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _r = value; }
		}

		public ushort G
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return _g; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _g = value; }
		}

		public ushort B
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return _b; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _b = value; }
		}

		public ushort A
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return _a; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _a = value; }
		}

		/// <summary>
		/// The weights sum to 1.0 and 0.5 is added to round, so pure red 65535 gives 13932.74 +
		/// 0.5, which truncates to 13933. The setter writes the value into R, G and B and leaves
		/// alpha as it was.
		/// </summary>
		public ushort L
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return (ushort)(R * 0.2126f + G * 0.7152f + B * 0.0722f + 0.5f); }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _r = _g = _b = value; }
		}

		/// <summary>
		/// Uses the ushort overloads of Math.Min, so the result stays ushort; alpha is excluded,
		/// and the same holds for Maximum.
		/// </summary>
		public ushort Minimun
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return Math.Min(Math.Min(_r, _g), _b); }
		}

		public ushort Maximum
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return Math.Max(Math.Max(_r, _g), _b); }
		}

		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public PixelRgba64(ushort r, ushort g, ushort b)
		{
			_r = r;
			_g = g;
			_b = b;
			_a = 65535;
		}

		public PixelRgba64(ushort l)
		{
			_r = l;
			_g = l;
			_b = l;
			_a = 65535;
		}

		/// <summary>
		/// Reads the first three elements; an array shorter than three throws
		/// IndexOutOfRangeException.
		/// </summary>
		public PixelRgba64(ushort[] values)
		{
			_r = values[0];
			_g = values[1];
			_b = values[2];
			_a = 65535;
		}

		/// <summary>
		/// The ushort operands promote to int, so 60000 + 10000 yields 70000 instead of wrapping to
		/// 4464.
		/// </summary>
		public static PixelRgba128i operator +(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		/// <summary>
		/// A user-defined operator needs at least one operand of its declaring type, so the
		/// PixelRgba128i-plus-PixelRgba64 forms are declared here.
		/// </summary>
		public static PixelRgba128i operator +(PixelRgba128i pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		public static PixelRgba128i operator +(PixelRgba64 pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		/// <summary>
		/// With a ushort argument this overload is chosen over the int one; either way the offset
		/// is added only to R, G and B.
		/// </summary>
		public static PixelRgba128i operator +(PixelRgba64 pixel1, ushort s)
		{
			return new PixelRgba128i(
				pixel1._r + s,
				pixel1._g + s,
				pixel1._b +s
				);
		}

		public static PixelRgba128i operator +(PixelRgba64 pixel1, int s)
		{
			return new PixelRgba128i(
				pixel1._r + s,
				pixel1._g + s,
				pixel1._b +s
				);
		}

		public static PixelRgba128i Add(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		public static PixelRgba128i Add(PixelRgba64 pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		public static PixelRgba128i Add(PixelRgba128i pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		/// <summary>
		/// Differences can be negative, so 100 - 200 gives -100 rather than a wrapped ushort.
		/// </summary>
		public static PixelRgba128i operator -(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r - pixel2._r,
				pixel1._g - pixel2._g,
				pixel1._b - pixel2._b
				);
		}

		public static PixelRgba128i operator -(PixelRgba128i pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r - pixel2._r,
				pixel1._g - pixel2._g,
				pixel1._b - pixel2._b
				);
		}

		public static PixelRgba128i operator -(PixelRgba64 pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r - pixel2._r,
				pixel1._g - pixel2._g,
				pixel1._b - pixel2._b
				);
		}

		public static PixelRgba128i operator -(PixelRgba64 pixel1, ushort s)
		{
			return new PixelRgba128i(
				pixel1._r - s,
				pixel1._g - s,
				pixel1._b - s
				);
		}

		public static PixelRgba128i Subtract(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r - pixel2._r,
				pixel1._g - pixel2._g,
				pixel1._b - pixel2._b
				);
		}

		/// <summary>
		/// Channels multiply as fractions of 65535, so white keeps the other pixel unchanged. The
		/// product is computed as long, so 65535 * 65535 does not wrap.
		/// </summary>
		public static PixelRgba128i operator *(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				(int)((long)pixel1._r * pixel2._r / 65535),
				(int)((long)pixel1._g * pixel2._g / 65535),
				(int)((long)pixel1._b * pixel2._b / 65535)
				);
		}

		/// <summary>
		/// Each product is formed in float and converted by MathHelper.FloatToInt; 40000 * 1.5f
		/// gives 60000f before conversion.
		/// </summary>
		public static PixelRgba128i operator *(PixelRgba64 pixel1, float s)
		{
			return new PixelRgba128i(
				MathHelper.FloatToInt(pixel1._r * s),
				MathHelper.FloatToInt(pixel1._g * s),
				MathHelper.FloatToInt(pixel1._b * s)
				);
		}

		/// <summary>
		/// Same scaled product as operator *, so 32768 with 65535 gives 32768 * 65535 / 65535 =
		/// 32768.
		/// </summary>
		public static PixelRgba128i Multiply(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				(int)((long)pixel1._r * pixel2._r / 65535),
				(int)((long)pixel1._g * pixel2._g / 65535),
				(int)((long)pixel1._b * pixel2._b / 65535)
				);
		}
		/// <summary>
		/// Raw product in int with no division by 65535, so 2 times 65535 is 131070. 65535 * 65535
		/// exceeds int.MaxValue and wraps in an unchecked context.
		/// </summary>
		public static PixelRgba128i Multiply(PixelRgba64 pixel1, ushort pixel2)
		{
			return new PixelRgba128i(
				pixel1._r * pixel2,
				pixel1._g * pixel2,
				pixel1._b * pixel2
				);
		}

		/// <summary>
		/// Multiplies before dividing to keep precision: 40000 * 3 / 4 = 30000. The intermediate
		/// product is computed as long, so 65535 * 65535 does not wrap. A zero
		/// denominator throws DivideByZeroException.
		/// </summary>
		public static PixelRgba128i MulDiv(PixelRgba64 pixel1, ushort numerator, ushort denominator)
		{
			return new PixelRgba128i(
				(int)((long)pixel1._r * numerator / denominator),
				(int)((long)pixel1._g * numerator / denominator),
				(int)((long)pixel1._b * numerator / denominator)
				);
		}

		/// <summary>
		/// A raw per-channel ratio, not scaled by 65535. Integer division truncates, so 100 / 3 =
		/// 33, and a zero channel in the divisor throws DivideByZeroException.
		/// </summary>
		public static PixelRgba128i operator /(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r / pixel2._r,
				pixel1._g / pixel2._g,
				pixel1._b / pixel2._b
				);
		}

		/// <summary>
		/// A zero divisor throws DivideByZeroException; 65535 / 2 gives 32767.
		/// </summary>
		public static PixelRgba128i operator /(PixelRgba64 pixel1, ushort s)
		{
			return new PixelRgba128i(
				pixel1._r / s,
				pixel1._g / s,
				pixel1._b / s
				);
		}

		public static PixelRgba128i Divide(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return new PixelRgba128i(
				pixel1._r / pixel2._r,
				pixel1._g / pixel2._g,
				pixel1._b / pixel2._b
				);
		}
		/// <summary>
		/// Compares R, G and B only, so two pixels that differ only in A are equal.
		/// </summary>
		public static bool operator ==(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return pixel1.R == pixel2.R && pixel1.G == pixel2.G && pixel1.B == pixel2.B;
		}

		public static bool operator !=(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return !(pixel1 == pixel2);
		}

		public static bool Equals(PixelRgba64 pixel1, PixelRgba64 pixel2)
		{
			return pixel1.R.Equals(pixel2.R)
					&& pixel1.G.Equals(pixel2.G)
					&& pixel1.B.Equals(pixel2.B);
		}

		public override bool Equals(object o)
		{
			if (o == null || !(o is PixelRgba64))
			{
				return false;
			}

			var value = (PixelRgba64)o;
			return Equals(this, value);
		}

		public bool Equals(PixelRgba64 value)
		{
			return Equals(this, value);
		}

		/// <summary>
		/// XORs the channels that equality compares, which keeps the hashes of equal pixels equal.
		/// </summary>
		public override int GetHashCode()
		{
			return R.GetHashCode() ^ G.GetHashCode() ^ B.GetHashCode();
		}

		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public override string ToString()
		{
			return ToString(null, null);
		}

		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public string ToString(IFormatProvider provider)
		{
			return ToString(null, provider);
		}

		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		string IFormattable.ToString(string format, IFormatProvider provider)
		{
			return ToString(format, provider);
		}

		internal string ToString(string format, IFormatProvider provider)
		{
			// Prints R, G and B joined by the provider's numeric list separator, with each value
			// given the supplied format string.
			var separator = TokenizerHelper.GetNumericListSeparator(provider);
			return string.Format(
				provider,
				"{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}",
				separator,
				_r, _g, _b);
		}

		/// <summary>
		/// Both get alpha 65535 from the single-value constructor.
		/// </summary>
		private static readonly PixelRgba64 _black = new PixelRgba64((ushort)0);
		private static readonly PixelRgba64 _white = new PixelRgba64((ushort)65535);
	}
}
