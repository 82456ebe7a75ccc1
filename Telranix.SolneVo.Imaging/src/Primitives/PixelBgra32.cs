/*
 * Holds one 8-bit-per-channel color. Its fields are declared in B, G, R, A order, and C# lays
 * struct fields out sequentially by default, while the constructor and factories take red first.
 * Luminance, desaturation and equality work directly on these bytes. Conversions from float values
 * pass the color channels through ColorHelper.ScRgbTosRgb and scale alpha by 255, rounding half
 * up.
 */
using System;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.Primitives
{
	using ColorHelper = Telranix.SolneVo.Imaging.Helpers.ColorHelper;
	/// <summary>
	/// 32-bit BGRA color structure.
	/// </summary>
	public struct PixelBgra32 : IFormattable
	{
		public byte B;
		public byte G;
		public byte R;
		public byte A;

		public PixelBgra32(byte r, byte g, byte b, byte a)
		{
			B = b;
			G = g;
			R = r;
			A = a;
		}

		/// <summary>
		/// The weights sum to 1.0 and 0.5 is added before truncation to round, so pure red 255
		/// gives 76.5 + 0.5 = 77 and white stays 255. Setting L writes the value into R, G and B
		/// and leaves alpha as it was.
		/// </summary>
		public byte L
		{
			get { return (byte)(R * 0.3f + G * 0.59f + B * 0.11f + 0.5f); }
			set { R = G = B = value; }
		}

		public void Desaturate()
		{
			// L is computed once from the old channels before all three are overwritten, and alpha
			// is kept.
			R = G = B = L;
		}

		public static explicit operator PixelBgra32(PixelBgra128F color)
		{
			// Alpha 1.0 becomes 255.5, which truncates to 255; alpha 0.5 becomes 128.
			return new PixelBgra32(
				ColorHelper.ScRgbTosRgb(color.R),
				ColorHelper.ScRgbTosRgb(color.G),
				ColorHelper.ScRgbTosRgb(color.B),
				(byte)(color.A * 255f + 0.5f));
		}

		public static bool operator ==(PixelBgra32 point1, PixelBgra32 point2)
		{
			return point1.R == point2.R && point1.G == point2.G && point1.B == point2.B && point1.A == point2.A;
		}

		public static bool operator !=(PixelBgra32 point1, PixelBgra32 point2)
		{
			return !(point1 == point2);
		}

		public static bool Equals(PixelBgra32 point1, PixelBgra32 point2)
		{
			return point1.R.Equals(point2.R)
			    && point1.G.Equals(point2.G)
			    && point1.B.Equals(point2.B)
			    && point1.A.Equals(point2.A);
		}

		public override bool Equals(object o)
		{
			if (o == null || !(o is PixelBgra32))
			{
				return false;
			}
			var value = (PixelBgra32)o;
			return Equals(this, value);
		}

		public bool Equals(PixelBgra32 value)
		{
			return Equals(this, value);
		}

		public override int GetHashCode()
		{
			return R.GetHashCode() ^ B.GetHashCode() ^ B.GetHashCode() ^ A.GetHashCode();
		}

		public override string ToString()
		{
			return ToString(null, null);
		}

		public string ToString(IFormatProvider provider)
		{
			return ToString(null, provider);
		}

		string IFormattable.ToString(string format, IFormatProvider provider)
		{
			return ToString(format, provider);
		}

		internal string ToString(string format, IFormatProvider provider)
		{
			var separator = TokenizerHelper.GetNumericListSeparator(provider);
			// Prints blue, green and red in that order, joined by the provider's numeric list
			// separator; alpha is not printed.
			return string.Format(
				provider,
				"{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}",
				separator,
				B, G, R, A);
		}

		public static PixelBgra32 FromScRgb(float r, float g, float b, float a)
		{
			return new PixelBgra32(
				ColorHelper.ScRgbTosRgb(r),
				ColorHelper.ScRgbTosRgb(g),
				ColorHelper.ScRgbTosRgb(b),
				(byte)(a * 255f + 0.5f));
		}

		public static PixelBgra32 FromScRgb(float r, float g, float b)
		{
			// This three-argument form makes the pixel fully opaque with alpha 255.
			return new PixelBgra32(
				ColorHelper.ScRgbTosRgb(r),
				ColorHelper.ScRgbTosRgb(g),
				ColorHelper.ScRgbTosRgb(b), 
				255);
		}

		/// <summary>
		/// Hands the byte channels, alpha included, to PixelRgba128F.FromRgba unchanged.
		/// </summary>
		public PixelRgba128F AsRgba128F()
		{
			return PixelRgba128F.FromRgba(R, G, B, A);
		}
	}
}
