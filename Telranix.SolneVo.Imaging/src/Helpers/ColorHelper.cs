/*
 * Gathers colour arithmetic and pixel-buffer conversions for the imaging code. ColorHelper maps
 * between gamma-encoded sRGB and linear scRGB with the sRGB transfer curve, and between RGB, HSL
 * and HSV. The CIELab, Grayscale, BGRA and BlackAndWhite classes walk raw unmanaged buffers of
 * 4-byte B,G,R,A pixels, float planes or 8-bit planes, and the caller supplies every buffer sized
 * for nbPixels. ContourHelper scans a LocalAdjustmentsMask row by row, labels each connected
 * foreground region in a 16-bit label mask, and traces its outer and inner borders into Contour
 * objects that keep one point per straight run.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using Telranix.SolneVo.Imaging.Helpers;
using Telranix.SolneVo.Imaging.LibRaw;

namespace Telranix.SolneVo.Imaging.Helpers
{
	/// <summary>
	/// HSV triple whose property setters clamp each component into 0..1, including H; the
	/// constructor stores its arguments as given, so out-of-range values stay until a property is
	/// assigned.
	/// </summary>
	public struct ColorHSV
	{
		private float _h;

		private float _s;

		private float _v;

		public float V
		{
			get
			{
				return _v;
			}
			set
			{
				_v = System.Math.Max(0f, System.Math.Min(1f, value));
			}
		}

		public float H
		{
			get
			{
				return _h;
			}
			set
			{
				_h = System.Math.Max(0f, System.Math.Min(1f, value));
			}
		}

		public float S
		{
			get
			{
				return _s;
			}
			set
			{
				_s = System.Math.Max(0f, System.Math.Min(1f, value));
			}
		}

		public ColorHSV(float h, float s, float v)
		{
			_h = h;
			_s = s;
			_v = v;
		}
	}
	public static class ColorHelper
	{
		public static readonly float[] s_sRgbToScRgbTable;

		public static readonly ushort[] s_ScRgbTosRgbTable;

		/// <summary>
		/// Decodes one gamma-encoded sRGB component to linear light: linear segment up to 0.04045,
		/// the 2.4 power curve above it, and clamping to 0 and 1 at the ends. Example: 0.5 gives
		/// ((0.5+0.055)/1.055)^2.4, about 0.214.
		/// </summary>
		public static float sRgbToScRgb(float num)
		{
			if (num <= 0f)
			{
				return 0f;
			}
			if (num <= 0.04045)
			{
				return num / 12.92f;
			}
			if (num < 1f)
			{
				return (float)System.Math.Pow((num + 0.055) / 1.055, 2.4);
			}
			return 1f;
		}

		/// <summary>
		/// Same curve as the float overload, written into scRGB instead of returned; here the
		/// 0.04045 comparison is made in float rather than double.
		/// </summary>
		public static void sRgbToScRgb(float num, ref float scRGB)
		{
			if (num <= 0f)
			{
				scRGB = 0f;
			}
			else if (num <= 0.04045f)
			{
				scRGB = num / 12.92f;
			}
			else if (num < 1f)
			{
				scRGB = (float)System.Math.Pow((num + 0.055) / 1.055, 2.4);
			}
			else
			{
				scRGB = 1f;
			}
		}

		/// <summary>
		/// Inverse of the decoding curve: linear values up to 0.0031308 are scaled by 12.92, larger
		/// ones take the 1/2.4 power, and the result is clamped to 0..1.
		/// </summary>
		public static void ScRgbTosRgb(float val, ref float sRGB)
		{
			if (val <= 0f)
			{
				sRGB = 0f;
			}
			else if (val <= 0.0031308f)
			{
				sRGB = val * 12.92f;
			}
			else if (val < 1f)
			{
				sRGB = 1.055f * (float)System.Math.Pow(val, 1.0 / 2.4) - 0.055f;
			}
			else
			{
				sRGB = 1f;
			}
		}

		/// <summary>
		/// Divides the byte by 255 first, then applies the same decoding curve; 255 reaches exactly
		/// 1 through the last branch. Example: 128 becomes 0.502, which decodes to about 0.216.
		/// </summary>
		public static float sRgbToScRgb(byte bval)
		{
			float normalized = (float)(int)bval / 255f;
			if (normalized <= 0f)
			{
				return 0f;
			}
			if (normalized <= 0.04045)
			{
				return normalized / 12.92f;
			}
			if (normalized < 1f)
			{
				return (float)System.Math.Pow((normalized + 0.055) / 1.055, 2.4);
			}
			return 1f;
		}

		/// <summary>
		/// Encodes a linear value to an 8-bit sRGB code: the encoded 0..1 result is scaled by 255
		/// and 0.5 is added so the truncating byte cast rounds to nearest. Example: 0.216 encodes
		/// to about 0.502, and 0.502*255+0.5 gives 128.
		/// </summary>
		public static byte ScRgbTosRgb(float val)
		{
			if (val <= 0f)
			{
				return 0;
			}
			if (val <= 0.0031308)
			{
				return (byte)(255f * val * 12.92f + 0.5f);
			}
			if (val < 1.0)
			{
				return (byte)(255f * (1.055f * (float)System.Math.Pow(val, 1.0 / 2.4) - 0.055f) + 0.5f);
			}
			return byte.MaxValue;
		}

		/// <summary>
		/// Takes hue in degrees and s, v in 0..1 and builds the colour with FromScRgb at full
		/// alpha. Dividing h by 60 picks a sector; fraction is the position inside it, and falling
		/// and rising are the two ramping channels. Example: h=90, s=1, v=1 gives sector 1,
		/// fraction 0.5, falling 0.5, so the colour is (0.5, 1, 0). Zero saturation returns (v, v,
		/// v); sector 5 and any higher sector use the default case.
		/// </summary>
		public static Color HSVtoRGB(float h, float s, float v)
		{
			if (s == 0f)
			{
				return Color.FromScRgb(1f, v, v, v);
			}
			h /= 60f;
			int sector = (int)System.Math.Floor(h);
			float fraction = h - (float)sector;
			float lowest = v * (1f - s);
			float falling = v * (1f - s * fraction);
			float rising = v * (1f - s * (1f - fraction));
			switch (sector)
			{
			case 0:
				return Color.FromScRgb(1f, v, rising, lowest);
			case 1:
				return Color.FromScRgb(1f, falling, v, lowest);
			case 2:
				return Color.FromScRgb(1f, lowest, v, rising);
			case 3:
				return Color.FromScRgb(1f, lowest, falling, v);
			case 4:
				return Color.FromScRgb(1f, rising, lowest, v);
			default:
				return Color.FromScRgb(1f, v, lowest, falling);
			}
		}

		/// <summary>
		/// Converts HSL to 0..255 RGB. h in degrees is divided by 60 into a position; lowest and
		/// highest are the smallest and largest channel for this lightness, the dominant channel
		/// gets highest and the middle one is interpolated. Example: h=120, s=1, l=0.5 gives lowest
		/// 0, highest 1, h=2, so (0, 255, 0).
		/// </summary>
		public static void HSLToRGB(float h, float s, float l, out int r, out int g, out int b)
		{
			h /= 60f;
			float green;
			float red;
			float blue;
			if (s == 0f)
			{
				green = (red = (blue = l));
			}
			else
			{
				float lowest;
				// Both branches lead, through highest = 2l - lowest, to highest = l*(1+s) for dark
				// colours and highest = l+s-l*s for light ones.
				if (l <= 0.5f)
				{
					lowest = l * (1f - s);
				}
				else
				{
					lowest = l - s * (1f - l);
				}
				float highest = 2f * l - lowest;
				if (h < 1f)
				{
					red = highest;
					// A negative position only comes from a negative hue; green stays at lowest
					// and blue rises as h goes further below 0.
					if (h < 0f)
					{
						green = lowest;
						blue = green - h * (highest - lowest);
					}
					else
					{
						blue = lowest;
						green = h * (highest - lowest) + blue;
					}
				}
				else if (h < 3f)
				{
					green = highest;
					// Between 1 and 2 red falls toward lowest; at h=1.5 with lowest 0 and highest
					// 1, red = 0 - (1.5-2)*1 = 0.5.
					if (h < 2f)
					{
						blue = lowest;
						red = blue - (h - 2f) * (highest - lowest);
					}
					else
					{
						red = lowest;
						blue = (h - 2f) * (highest - lowest) + red;
					}
				}
				else
				{
					blue = highest;
					if (h < 4f)
					{
						red = lowest;
						green = red - (h - 4f) * (highest - lowest);
					}
					else
					{
						green = lowest;
						red = (h - 4f) * (highest - lowest) + green;
					}
				}
			}
			// Scales to 0..255, clamps, and truncates toward zero, so 0.999 becomes 254 rather
			// than 255.
			r = (int)System.Math.Min(System.Math.Max(red * 255f, 0f), 255f);
			g = (int)System.Math.Min(System.Math.Max(green * 255f, 0f), 255f);
			b = (int)System.Math.Min(System.Math.Max(blue * 255f, 0f), 255f);
		}

		/// <summary>
		/// Same computation as the int overload, but the channels stay as floats clamped to 0..1.
		/// </summary>
		public static void HSLToRGB(float h, float s, float l, out float r, out float g, out float b)
		{
			h /= 60f;
			float green;
			float red;
			float blue;
			if (s == 0f)
			{
				green = (red = (blue = l));
			}
			else
			{
				float lowest;
				if (l <= 0.5f)
				{
					lowest = l * (1f - s);
				}
				else
				{
					lowest = l - s * (1f - l);
				}
				float highest = 2f * l - lowest;
				if (h < 1f)
				{
					red = highest;
					if (h < 0f)
					{
						green = lowest;
						blue = green - h * (highest - lowest);
					}
					else
					{
						blue = lowest;
						green = h * (highest - lowest) + blue;
					}
				}
				else if (h < 3f)
				{
					green = highest;
					if (h < 2f)
					{
						blue = lowest;
						red = blue - (h - 2f) * (highest - lowest);
					}
					else
					{
						red = lowest;
						blue = (h - 2f) * (highest - lowest) + red;
					}
				}
				else
				{
					blue = highest;
					if (h < 4f)
					{
						red = lowest;
						green = red - (h - 4f) * (highest - lowest);
					}
					else
					{
						green = lowest;
						red = (h - 4f) * (highest - lowest) + green;
					}
				}
			}
			r = System.Math.Min(System.Math.Max(red, 0f), 1f);
			g = System.Math.Min(System.Math.Max(green, 0f), 1f);
			b = System.Math.Min(System.Math.Max(blue, 0f), 1f);
		}

		/// <summary>
		/// Divides each channel by 255, then returns h in degrees 0..360 and s, l in 0..1.
		/// Saturation divides chroma by max+min for dark colours and by 2-max-min for light ones.
		/// Example: (255, 0, 128) gives l 0.5, s 1, and h = (0 - 0.502)/1*60 = -30.1, wrapped to
		/// 329.9.
		/// </summary>
		public static void RGBToHSL(int r, int g, int b, out float h, out float s, out float l)
		{
			float red = (float)r / 255f;
			float green = (float)g / 255f;
			float blue = (float)b / 255f;
			float minimum = System.Math.Min(red, System.Math.Min(green, blue));
			float maximum = System.Math.Max(red, System.Math.Max(green, blue));
			h = 0f;
			s = 0f;
			l = (maximum + minimum) / 2f;
			// Equal channels are gray: hue and saturation stay 0, and chroma is never used as a
			// zero divisor.
			if (maximum == minimum)
			{
				s = 0f;
				h = 0f;
				return;
			}
			if (l < 0.5f)
			{
				s = (maximum - minimum) / (maximum + minimum);
			}
			else
			{
				s = (maximum - minimum) / (2f - maximum - minimum);
			}
			float chroma = maximum - minimum;
			// Ties go to the first matching channel in the order red, green, blue; each branch
			// gives a position in sixths of the hue circle, scaled to degrees afterwards.
			if (red == maximum)
			{
				h = (green - blue) / chroma;
			}
			else if (green == maximum)
			{
				h = 2f + (blue - red) / chroma;
			}
			else if (blue == maximum)
			{
				h = 4f + (red - green) / chroma;
			}
			h *= 60f;
			if (h < 0f)
			{
				h += 360f;
			}
		}

		/// <summary>
		/// Float overload: channels are taken as already in 0..1 and go through the same steps
		/// without the division by 255.
		/// </summary>
		public static void RGBToHSL(float r, float g, float b, out float h, out float s, out float l)
		{
			float red = r;
			float green = g;
			float blue = b;
			float minimum = System.Math.Min(red, System.Math.Min(green, blue));
			float maximum = System.Math.Max(red, System.Math.Max(green, blue));
			h = 0f;
			s = 0f;
			l = (maximum + minimum) / 2f;
			if (maximum == minimum)
			{
				s = 0f;
				h = 0f;
				return;
			}
			if (l < 0.5f)
			{
				s = (maximum - minimum) / (maximum + minimum);
			}
			else
			{
				s = (maximum - minimum) / (2f - maximum - minimum);
			}
			float chroma = maximum - minimum;
			if (red == maximum)
			{
				h = (green - blue) / chroma;
			}
			else if (green == maximum)
			{
				h = 2f + (blue - red) / chroma;
			}
			else if (blue == maximum)
			{
				h = 4f + (red - green) / chroma;
			}
			h *= 60f;
			if (h < 0f)
			{
				h += 360f;
			}
		}

		/// <summary>
		/// Weighted luma of 0..255 channels, rounded with Math.Round's default midpoint rule.
		/// Example: (10, 20, 30) gives 3 + 11.8 + 3.3 = 18.1, returned as 18.
		/// </summary>
		public static int RGBToGray(int r, int g, int b)
		{
			return (int)System.Math.Round(0.3 * r + 0.59 * g + 0.11 * b);
		}
	}
	public class CIELab
	{
		/// <summary>
		/// Reads nbPixels floats from each L, a and b plane and writes 4*nbPixels bytes of B, G, R,
		/// A, with alpha always 255. fy comes from L; the x term uses fy + a/500 and the z term fy
		/// - b/200. x uses the cube above 0.207 and the linear form below, while y and z use the
		/// cube. The three terms are scaled by the white values, multiplied by the rx..bz rows (one
		/// row per channel) and cast straight to byte.
		/// </summary>
		public static unsafe void ToBGRA(IntPtr pL, IntPtr pA, IntPtr pB, int nbPixels, IntPtr bgraOutput)
		{
			byte* bgra = (byte*)(void*)bgraOutput;
			float* lValues = (float*)(void*)pL;
			float* aValues = (float*)(void*)pA;
			float* bValues = (float*)(void*)pB;
			float whiteX = 0.3127f;
			float whiteY = 0.329f;
			float whiteZ = 0.3583f;
			float rx = 3.240479f;
			float ry = -1.53715f;
			float rz = -0.498535f;
			float gx = -0.969256f;
			float gy = 1.875992f;
			float gz = 0.041556f;
			float bx = 0.055648f;
			float by = -0.204043f;
			float bz = 1.057311f;
			int offset = 0;
			for (int i = 0; i < nbPixels; i++)
			{
				float lightness = lValues[i];
				float aValue = aValues[i];
				float bValue = bValues[i];
				float fy = (lightness + 16f) / 116f;
				float f = fy + aValue / 500f;
				float ratio = (f > 0.207f) ? ((float)System.Math.Pow(f, 3.0)) : ((116f * f - 16f) / 903.3f);
				float x = whiteX * ratio;
				float y = whiteY * MathF.Pow(fy, 3f);
				f = fy - bValue / 200f;
				ratio = ((!(f > 0.207f)) ? ((116f * f - 16f) / 903.3f) : MathF.Pow(f, 3f));
				float z = whiteZ * MathF.Pow(f, 3f);
				bgra[offset++] = (byte)(bx * x + by * y + bz * z);
				bgra[offset++] = (byte)(gx * x + gy * y + gz * z);
				bgra[offset++] = (byte)(rx * x + ry * y + rz * z);
				bgra[offset++] = byte.MaxValue;
			}
		}
	}
	public class Grayscale
	{
		/// <summary>
		/// Copies each gray byte to blue, green and red and sets alpha to 255, so outputBgra must
		/// hold 4*nbPixels bytes. Only the output pointer is checked, and a zero pointer throws
		/// before anything is written.
		/// </summary>
		public static unsafe void ToBGRA(IntPtr grayPixels, int nbPixels, IntPtr outputBgra)
		{
			byte* gray = (byte*)(void*)grayPixels;
			byte* bgra = (byte*)(void*)outputBgra;
			if ((IntPtr)bgra == IntPtr.Zero)
			{
				throw new Exception("Output buffer is null");
			}
			for (int i = 0; i < nbPixels; i++)
			{
				byte b = *(gray++);
				*(bgra++) = b;
				*(bgra++) = b;
				*(bgra++) = b;
				*(bgra++) = byte.MaxValue;
			}
		}
	}
	public class BGRA
	{
		/// <summary>
		/// Reads four bytes per pixel, ignores alpha, and writes one gray byte with the
		/// 0.299/0.587/0.114 weights; the byte cast truncates instead of rounding.
		/// </summary>
		public static unsafe void ToGrayscale(IntPtr pixels, int nbPixels, IntPtr outputGrayscale)
		{
			byte* gray = (byte*)(void*)outputGrayscale;
			byte* bgra = (byte*)(void*)pixels;
			float red = 0f;
			float green = 0f;
			float blue = 0f;
			for (int i = 0; i < nbPixels; i++)
			{
				blue = (float)(int)(*(bgra++));
				green = (float)(int)(*(bgra++));
				red = (float)(int)(*(bgra++));
				bgra++;
				gray[i] = (byte)(red * 0.299f + green * 0.587f + blue * 0.114f);
			}
		}

		/// <summary>
		/// Fills three float planes of nbPixels each with L*, a*, b*. Each pixel's bytes go through
		/// a linear RGB-to-XYZ matrix and are divided by the same three white values that
		/// CIELab.ToBGRA multiplies by. They then pass through a cube root that switches to a
		/// linear segment at 0.008856; alpha is skipped.
		/// </summary>
		public static unsafe void ToCIELab(IntPtr pixels, int nbPixels, IntPtr outputL, IntPtr outputA, IntPtr outputB)
		{
			float* lValues = (float*)(void*)outputL;
			float* aValues = (float*)(void*)outputA;
			float* bValues = (float*)(void*)outputB;
			byte* bgra = (byte*)(void*)pixels;
			int offset = 0;
			for (int i = 0; i < nbPixels; i++)
			{
				float blue = bgra[offset++];
				float green = bgra[offset++];
				float red = bgra[offset++];
				offset++;
				float x = 0.412453f * red + 0.35758f * green + 0.180423f * blue;
				float y = 0.212671f * red + 0.71516f * green + 0.072169f * blue;
				float z = 0.019334f * red + 0.119193f * green + 0.950227f * blue;
				float xRatio = x / 0.3127f;
				float yRatio = y / 0.329f;
				float zRatio = z / 0.3583f;
				// L uses 116*cbrt - 16 above the cutoff and 903.3 times the ratio below it; a and
				// b are 500 and 200 times the differences of the cube-root terms.
				float lightness = (yRatio > 0.008856f) ? (116f * (float)System.Math.Pow(yRatio, 1f / 3f) - 16f) : (903.3f * yRatio);
				float fx = (xRatio > 0.008856f) ? ((float)System.Math.Pow(xRatio, 1f / 3f)) : (7.787f * xRatio + 16f / 116f);
				float fy = (yRatio > 0.008856f) ? ((float)System.Math.Pow(yRatio, 1f / 3f)) : (7.787f * yRatio + 16f / 116f);
				float fz = (zRatio > 0.008856f) ? ((float)System.Math.Pow(zRatio, 1f / 3f)) : (7.787f * zRatio + 16f / 116f);
				lValues[i] = lightness;
				aValues[i] = 500f * (fx - fy);
				bValues[i] = 200f * (fy - fz);
			}
		}
	}
	public class BlackAndWhite
	{
		/// <summary>
		/// Writes one byte per BGRA pixel: a gray value at or above threshold becomes 255 and a
		/// lower one becomes 0, so a threshold of 0 turns every pixel white.
		/// </summary>
		public static unsafe void To8bits(byte threshold, IntPtr pixels, int nbPixels, IntPtr outputBW8)
		{
			byte* output = (byte*)(void*)outputBW8;
			byte* bgra = (byte*)(void*)pixels;
			byte grayValue = 0;
			float green = 0f;
			float blue = 0f;
			for (int i = 0; i < nbPixels; i++)
			{
				blue = (float)(int)(*(bgra++));
				green = (float)(int)(*(bgra++));
				// After two increments bgra sits on red, so the step of 2 below skips red and
				// alpha.
				grayValue = (byte)((float)(int)(*bgra) * 0.299f + green * 0.587f + blue * 0.114f);
				bgra += 2;
				output[i] = ((grayValue >= threshold) ? byte.MaxValue : ((byte)0));
			}
		}
	}
	/// <summary>
	/// Polyline of one traced border; every stored point is a pixel centre, the integer coordinates
	/// plus 0.5.
	/// </summary>
	public class Contour
	{
		private Point _startPoint;

		private Int32Point _startPixel;

		private List<Point> _points;

		private int _direction;

		private Int32Point[] _directions;

		public Point StartPoint => _startPoint;

		public IList<Point> Points => _points;

		/// <summary>
		/// The given pixel becomes StartPoint and is not put into Points; direction is what the
		/// next Add compares against.
		/// </summary>
		public Contour(Int32Point startPoint, int direction)
		{
			_points = new List<Point>();
			_directions = new Int32Point[8]
			{
				new Int32Point(1, 0),
				new Int32Point(1, 1),
				new Int32Point(0, 1),
				new Int32Point(-1, 1),
				new Int32Point(-1, 0),
				new Int32Point(-1, -1),
				new Int32Point(0, -1),
				new Int32Point(1, -1)
			};
			_startPixel = startPoint;
			_startPoint = new Point((double)startPoint.X + 0.5, (double)startPoint.Y + 0.5);
			_direction = direction;
		}

		/// <summary>
		/// Merges straight runs: a point with the same direction as the last one replaces the last
		/// stored point instead of being appended. Example: Adds at x=3, 4, 5 with direction 0
		/// leave a single point at x=5.5.
		/// </summary>
		public void Add(Int32Point point, int direction)
		{
			if (_points.Count == 0 || direction != _direction)
			{
				_points.Add(new Point((double)point.X + 0.5, (double)point.Y + 0.5));
				_direction = direction;
			}
			else
			{
				_points[_points.Count - 1] = new Point((double)point.X + 0.5, (double)point.Y + 0.5);
			}
		}
	}
	/// <summary>
	/// Finds borders of the mask's foreground regions in one row scan, starting a trace the first
	/// time it meets an unlabelled region or an untraced hole.
	/// </summary>
	public class ContourHelper
	{
		private LocalAdjustmentsMask _mask;

		/// <summary>
		/// Neighbour offsets clockwise with y growing downward: 0 is right, 2 down, 4 left, 6 up,
		/// odd indices are diagonals.
		/// </summary>
		private Int32Point[] _directions;

		public ContourHelper(LocalAdjustmentsMask mask)
		{
			_directions = new Int32Point[8]
			{
				new Int32Point(1, 0),
				new Int32Point(1, 1),
				new Int32Point(0, 1),
				new Int32Point(-1, 1),
				new Int32Point(-1, 0),
				new Int32Point(-1, -1),
				new Int32Point(0, -1),
				new Int32Point(1, -1)
			};
			_mask = mask;
		}

		/// <summary>
		/// Searches clockwise from direction for the first neighbour inside the image and above
		/// BackgroundThreshold, moves point there and returns the direction used. At most 7
		/// directions are tried; if none qualifies, point is unchanged and the start direction
		/// rotated by 7 is returned.
		/// </summary>
		private int FindNextPoint(ref Int32Point point, int direction, LocalAdjustmentsMask labels)
		{
			for (int i = 0; i < 7; i++)
			{
				Int32Point next = point + _directions[direction];
				// Neighbours outside the image are skipped like background but nothing is written
				// to labels for them.
				if (next.X < 0 || next.Y < 0 || next.X >= _mask.PixelWidth || next.Y >= _mask.PixelHeight)
				{
					direction = (direction + 1) % 8;
					continue;
				}
				// Values at or below BackgroundThreshold are background. Each one is tagged in labels with
				// TracedBackgroundLabel, so the row scan can tell that this side has already been traced.
				if (_mask.Get(next.X, next.Y) <= _mask.BackgroundThreshold)
				{
					labels.Set(next.X, next.Y, labels.TracedBackgroundLabel);
					direction = (direction + 1) % 8;
					continue;
				}
				point = next;
				break;
			}
			return direction;
		}

		/// <summary>
		/// Walks the border, writing label into every visited pixel; the Contour begins at the
		/// first neighbour found, not at start. Each search starts at (heading + 6) % 8, two steps
		/// counter-clockwise from the last move, so the walk hugs the region. It stops only when a
		/// step leads from start onto that first neighbour again, so start may be passed more than
		/// once. An isolated pixel finds no neighbour, first equals start, and Points stays empty.
		/// </summary>
		private Contour TraceContour(Int32Point start, int direction, ushort label, LocalAdjustmentsMask labels)
		{
			Int32Point current = start;
			int heading = FindNextPoint(ref current, direction, labels);
			Contour contour = new Contour(current, heading);
			Int32Point previous = current;
			Int32Point first = current;
			for (bool closed = start == first; !closed; closed = previous == start && current == first)
			{
				labels.Set(current, label);
				Int32Point next = current;
				heading = FindNextPoint(ref next, (heading + 6) % 8, labels);
				previous = current;
				current = next;
				// The closing move back onto the first point is not added, as that point is
				// already StartPoint.
				if (!(previous == start && current == first))
				{
					contour.Add(next, heading);
				}
			}
			return contour;
		}

		/// <summary>
		/// Scans the mask in step with a new 16-bit label mask of the same size. Foreground is
		/// above 32767 for 16-bit masks and above 127 otherwise; the two loops differ only in mask
		/// pixel width. runLabel holds the label of the run being crossed and is 0 between runs.
		/// Contours with fewer than minPoints points are still traced and labelled but not
		/// returned, so with the default of 1 an isolated pixel is dropped.
		/// </summary>
		public unsafe void GetAllContours(out List<Contour> innerContours, out List<Contour> outerContours, int minPoints = 1)
		{
			LocalAdjustmentsMask labels = new LocalAdjustmentsMask(_mask.PixelWidth, _mask.PixelHeight, GrayBitDepth.SixteenBit);
			innerContours = new List<Contour>();
			outerContours = new List<Contour>();
			ushort labelCount = 0;
			if (_mask.Format.Is16Bit())
			{
				for (int i = 0; i < _mask.PixelHeight; i++)
				{
					ushort* maskPixel = (ushort*)(void*)IntPtr.Add(_mask.Buffer, i * _mask.Stride);
					ushort* labelPixel = (ushort*)(void*)IntPtr.Add(labels.Buffer, i * labels.Stride);
					ushort runLabel = 0;
					for (int j = 0; j < _mask.PixelWidth; j++)
					{
						if (32767 < *maskPixel)
						{
							if (runLabel != 0)
							{
								*labelPixel = runLabel;
							}
							else
							{
								// The first pixel of a run takes any label an earlier trace left
								// there; 0 means a new region, whose outer border is traced from
								// direction 0.
								runLabel = *labelPixel;
								if (0 == runLabel)
								{
									labelCount++;
									runLabel = labelCount;
									Int32Point start = new Int32Point(j, i);
									Contour contour = TraceContour(start, 0, runLabel, labels);
									if (contour.Points.Count > minPoints - 1)
									{
										outerContours.Add(contour);
									}
									*labelPixel = runLabel;
								}
							}
						}
						else if (runLabel != 0)
						{
							// A background pixel after a run that still reads 0 in labels was not
							// tagged by an earlier trace, so the border to its left is an untraced
							// hole, traced from the last foreground pixel with direction 1 and the
							// run's label.
							if (0 == (*labelPixel))
							{
								Int32Point innerStart = new Int32Point(j - 1, i);
								Contour innerContour = TraceContour(innerStart, 1, runLabel, labels);
								if (innerContour.Points.Count > minPoints - 1)
								{
									innerContours.Add(innerContour);
								}
							}
							// Background ends the run, so the next foreground pixel in the row
							// reads its label afresh.
							runLabel = 0;
						}
						// Both pointers step two bytes per column; each row start is recomputed
						// from Stride, so padding at a row's end is not read.
						maskPixel = (ushort*)((byte*)maskPixel + 2);
						labelPixel = (ushort*)((byte*)labelPixel + 2);
					}
				}
				return;
			}
			for (int k = 0; k < _mask.PixelHeight; k++)
			{
				byte* maskPixel = (byte*)(void*)IntPtr.Add(_mask.Buffer, k * _mask.Stride);
				ushort* labelPixel = (ushort*)(void*)IntPtr.Add(labels.Buffer, k * labels.Stride);
				ushort runLabel = 0;
				for (int l = 0; l < _mask.PixelWidth; l++)
				{
					if (127 < *maskPixel)
					{
						if (runLabel != 0)
						{
							*labelPixel = runLabel;
						}
						else
						{
							runLabel = *labelPixel;
							if (0 == runLabel)
							{
								labelCount++;
								runLabel = labelCount;
								Int32Point start = new Int32Point(l, k);
								Contour contour = TraceContour(start, 0, runLabel, labels);
								if (contour.Points.Count > minPoints - 1)
								{
									outerContours.Add(contour);
								}
								*labelPixel = runLabel;
							}
						}
					}
					else if (runLabel != 0)
					{
						if (0 == (*labelPixel))
						{
							Int32Point innerStart = new Int32Point(l - 1, k);
							Contour innerContour = TraceContour(innerStart, 1, runLabel, labels);
							if (innerContour.Points.Count > minPoints - 1)
							{
								innerContours.Add(innerContour);
							}
						}
						runLabel = 0;
					}
					// Here the mask advances one byte per column while labels, always 16-bit,
					// still advance two.
					maskPixel = maskPixel + 1;
					labelPixel = (ushort*)((byte*)labelPixel + 2);
				}
			}
		}
	}
}
