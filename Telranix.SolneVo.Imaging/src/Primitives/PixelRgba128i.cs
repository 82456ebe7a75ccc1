/*
 * Stores a pixel as three signed 32-bit color channels plus an alpha that every constructor sets
 * to 65535, so channels can go below zero or above 65535, as in pixel differences. Arithmetic
 * operators and their named counterparts work channel by channel on R, G and B and build a new
 * pixel, so alpha is reset to 65535 rather than combined. Saturate clamps in place, and the
 * explicit cast to PixelRgba64 clamps to the 16-bit range before narrowing. Equality, hashing and
 * text output look only at R, G and B.
 */
using System;
using System.Runtime;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.Primitives
{
	/// <summary>
	/// 128 bit pixel defined by 4 32-bit integers
	/// </summary>
	/// <remarks>
	/// This class is used to represent pixel using linear color space and value range RGB: [int.MinValue, int.MaxValue]
	/// It is used to represent pixel difference also
	/// It is not like RGB32 or YUV24, this kind of pixel does not have a direct representation in memory
	/// </remarks>
	public struct PixelRgba128i : IFormattable
	{
        internal int _r;
		internal int _g;
		internal int _b;
		/// <summary>
		/// No arithmetic, equality or formatting member in this struct reads it; the constructors
		/// fix it at 65535.
		/// </summary>
		internal int _a;

		/// <summary>
		/// Returns a cached instance with 0 on every color channel; White returns one with 65535.
		/// </summary>
		public static PixelRgba128i Black
		{
			get
			{
				return _black;
			}
		}
		
		public static PixelRgba128i White
		{
			get
			{
				return _white;
			}
		}

		public int R
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return _r; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _r = value; }
		}

		public int G
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return _g; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _g = value; }
		}

		public int B
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return _b; }
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			set { _b = value; }
		}

		/// <summary>
		/// Smallest of R, G and B; alpha is not considered.
		/// </summary>
		public int Minimun
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return Math.Min(Math.Min(_r, _g), _b); }
		}

		public int Maximum
		{
			[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
			get { return Math.Max(Math.Max(_r, _g), _b); }
		}

		[TargetedPatchingOptOut("Performance critical to inline this type of method across NGen image boundaries")]
		public PixelRgba128i(int r, int g, int b)
		{
			_r= r;
			_g = g;
			_b = b;
			_a = 65535;
		}

		public PixelRgba128i(int l)
		{
			_r = l;
			_g = l;
			_b = l;
			_a = 65535;
		}

		/// <summary>
		/// Reads the first three elements as R, G and B. An array shorter than three throws
		/// IndexOutOfRangeException, and any extra elements are ignored.
		/// </summary>
		public PixelRgba128i(int[] values)
		{
			_r = values[0];
			_g = values[1];
			_b = values[2];
			_a = 65535;
		}

		/// <summary>
		/// Plain int additions, so 60000 + 10000 = 70000 with no clamping; a sum past int.MaxValue
		/// wraps in an unchecked context.
		/// </summary>
		public static PixelRgba128i operator +(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		public static PixelRgba128i operator +(PixelRgba128i pixel1, int s)
		{
			return new PixelRgba128i(
				pixel1._r + s,
				pixel1._g + s,
				pixel1._b +s
				);
		}

		public static PixelRgba128i Add(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r + pixel2._r,
				pixel1._g + pixel2._g,
				pixel1._b + pixel2._b
				);
		}

		public static PixelRgba128i operator -(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r - pixel2._r,
				pixel1._g - pixel2._g,
				pixel1._b - pixel2._b
				);
		}

		public static PixelRgba128i operator -(PixelRgba128i pixel1, int s)
		{
			return new PixelRgba128i(
				pixel1._r - s,
				pixel1._g - s,
				pixel1._b - s
				);
		}

		public static PixelRgba128i Subtract(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r - pixel2._r,
				pixel1._g - pixel2._g,
				pixel1._b - pixel2._b
				);
		}

		/// <summary>
		/// Raw per-channel product with no rescaling, so 300 * 2 = 600. 65535 * 65535 exceeds
		/// int.MaxValue and wraps in an unchecked context.
		/// </summary>
		public static PixelRgba128i operator *(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r * pixel2._r,
				pixel1._g * pixel2._g,
				pixel1._b * pixel2._b
				);
		}

		/// <summary>
		/// Each product is formed in float and converted back by MathHelper.FloatToInt; for
		/// example, 1000 * 0.5f is 500f before conversion.
		/// </summary>
		public static PixelRgba128i operator *(PixelRgba128i pixel1, float s)
		{
			return new PixelRgba128i(
				MathHelper.FloatToInt(pixel1._r * s),
				MathHelper.FloatToInt(pixel1._g * s),
				MathHelper.FloatToInt(pixel1._b * s)
				);
		}

		public static PixelRgba128i Multiply(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r * pixel2._r,
				pixel1._g * pixel2._g,
				pixel1._b * pixel2._b
				);
		}

		public static PixelRgba128i Multiply(PixelRgba128i pixel1, int pixel2)
		{
			return new PixelRgba128i(
				pixel1._r * pixel2,
				pixel1._g * pixel2,
				pixel1._b * pixel2
				);
		}

		/// <summary>
		/// Integer division truncates toward zero, so -7 / 2 gives -3. A zero channel in the
		/// divisor throws DivideByZeroException.
		/// </summary>
		public static PixelRgba128i operator /(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r / pixel2._r,
				pixel1._g / pixel2._g,
				pixel1._b / pixel2._b
				);
		}

		public static PixelRgba128i operator /(PixelRgba128i pixel1, int s)
		{
			return new PixelRgba128i(
				pixel1._r / s,
				pixel1._g / s,
				pixel1._b / s
				);
		}

		public static PixelRgba128i Divide(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return new PixelRgba128i(
				pixel1._r / pixel2._r,
				pixel1._g / pixel2._g,
				pixel1._b / pixel2._b
				);
		}


		/// <summary>
		/// Alpha takes no part, so pixels that differ only in alpha compare equal.
		/// </summary>
		public static bool operator ==(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return pixel1.R == pixel2.R && pixel1.G == pixel2.G && pixel1.B == pixel2.B;
		}

		public static bool operator !=(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return !(pixel1 == pixel2);
		}

		public static bool Equals(PixelRgba128i pixel1, PixelRgba128i pixel2)
		{
			return pixel1.R.Equals(pixel2.R)
					&& pixel1.G.Equals(pixel2.G)
					&& pixel1.B.Equals(pixel2.B);
		}

		public override bool Equals(object o)
		{
			if (o == null || !(o is PixelRgba128i))
			{
				return false;
			}

			var value = (PixelRgba128i)o;
			return Equals(this, value);
		}

		public bool Equals(PixelRgba128i value)
		{
			return Equals(this, value);
		}

		/// <summary>
		/// XORs the same three channels that equality uses, so equal pixels hash alike.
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
		/// Clamps each color channel in place into [0, max]. With max 255, -4 becomes 0 and 300
		/// becomes 255. Alpha is untouched.
		/// </summary>
		public void Saturate(int max)
		{
			_r = _r < 0 ? 0 : _r > max ? max : _r;
			_g = _g < 0 ? 0 : _g > max ? max : _g;
			_b = _b < 0 ? 0 : _b > max ? max : _b;
		}

		/// <remarks>Force value between 0 and 65535</remarks>
		public static explicit operator PixelRgba64(PixelRgba128i pixel)
		{
			// Clamping first keeps the ushort cast from wrapping, so 70000 becomes 65535 and -5
			// becomes 0. The source alpha is not passed on; the PixelRgba64 constructor sets it to
			// 65535.
			return new PixelRgba64(
				(ushort)(pixel._r < 0 ? 0 : pixel._r > 65535 ? 65535 : pixel._r),
				(ushort)(pixel._g < 0 ? 0 : pixel._g > 65535 ? 65535 : pixel._g),
				(ushort)(pixel._b < 0 ? 0 : pixel._b > 65535 ? 65535 : pixel._b)
			);
		}

		/// <summary>
		/// Both are built through the single-value constructor, so both have alpha 65535.
		/// </summary>
		private static readonly PixelRgba128i _black = new PixelRgba128i((0));
		private static readonly PixelRgba128i _white = new PixelRgba128i(65535);
	}
}
