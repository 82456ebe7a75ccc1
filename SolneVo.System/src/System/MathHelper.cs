/*
 * Stateless numeric helpers for image and geometry work: integer rounding, angle wrapping,
 * smoothstep and lerp curves, pyramid sizes, Bezier and Hermite weights, and tone remaps. Many
 * methods build on one another: the smoothstep variants reuse Remap and the base cubic,
 * Bezier2Time bisects with the coefficient-form Bezier, and GetCropCoordinates chains Constrain,
 * ConstrainUniformToFill and segment intersections. No state is shared, so calls can come in any
 * order.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace System;

public static class MathHelper
{
	public const double PI = Math.PI;
	/// <summary>
	/// Rounds a up to a multiple of b through CeilDiv, e.g. RoundUp(10, 4) gives CeilDiv 3, times 4
	/// is 12; b of zero throws DivideByZeroException.
	/// </summary>
	public static int RoundUp(this int a, int b) => CeilDiv(a, b) * b;

	/// <summary>
	/// Ceiling division for non-negative a and positive b: (7 + 3 - 1) / 3 = 3; a near int.MaxValue
	/// makes a + b - 1 wrap around.
	/// </summary>
	public static int CeilDiv(this int a, int b) => (a + b - 1) / b;

	/// <summary>
	/// Fills a new array with count copies of x; a count of 0 yields an empty array.
	/// </summary>
	public static float[] Replicate(this float x, int count)
	{
		float[] values = new float[count];
		for (int i = 0; i < count; i++)
		{
			values[i] = x;
		}
		return values;
	}

	public static ushort[] Replicate(this ushort x, int count)
	{
		ushort[] values = new ushort[count];
		for (int i = 0; i < count; i++)
		{
			values[i] = x;
		}
		return values;
	}

	public static byte[] Replicate(this byte x, int count)
	{
		byte[] values = new byte[count];
		for (int i = 0; i < count; i++)
		{
			values[i] = x;
		}
		return values;
	}

	public static long Square(long x) => x * x;

	public static double Square(double x) => x * x;

	public static double Hypot(double x, double y) => Math.Sqrt(x * x + y * y);

	public static float Hypot(float x, float y) => (float)Math.Sqrt(x * x + y * y);

	/// <summary>
	/// Wraps to the range -180..180 by shifting by 180, reducing the absolute value (where the int
	/// cast acts as floor), then mirroring the sign back. Example: 190 gives 370, then 10, then
	/// -170; -190 gives -10, then 10, then -170, negated to 170. 180 maps to -180.
	/// </summary>
	public static float ModAngle(this float Angle)
	{
		Angle += 180f;
		float result = Math.Abs(Angle);
		result -= 360f * (int)(result / 360f);
		result -= 180f;
		if (Angle < 0.0)
		{
			result = -result;
		}
		return result;
	}

	/// <summary>
	/// Corrects the sum by at most one turn, so it stays in [-180, 180) only when both inputs are
	/// already in that range: 170 + 20 = 190 becomes -170.
	/// </summary>
	public static float AddAngle(this float V1, float V2)
	{
		float result = V1 + V2;
		if (result < -180f)
		{
			result += 360f;
		}
		else if (result >= 180f)
		{
			result -= 360f;
		}
		return result;
	}

	/// <summary>
	/// Signed shortest difference for inputs in [-180, 180): 170 - (-170) = 340 becomes -20.
	/// </summary>
	public static float SubtractAngle(this float V1, float V2)
	{
		float result = V1 - V2;
		if (result < -180f)
		{
			result += 360f;
		}
		else if (result >= 180f)
		{
			result -= 360f;
		}
		return result;
	}

	/// <summary>
	/// Same wrap as the float overload, in double precision.
	/// </summary>
	public static double ModAngle(this double Angle)
	{
		Angle += 180.0;
		double result = Math.Abs(Angle);
		result -= 360.0 * (int)(result / 360.0);
		result -= 180.0;
		if (Angle < 0.0)
		{
			result = -result;
		}
		return result;
	}

	public static double AddAngle(this double V1, double V2)
	{
		double result = V1 + V2;
		if (result < -180.0)
		{
			result += 360.0;
		}
		else if (result >= 180.0)
		{
			result -= 360.0;
		}
		return result;
	}

	public static double SubtractAngle(this double V1, double V2)
	{
		double result = V1 - V2;
		if (result < -180.0)
		{
			result += 360.0;
		}
		else if (result >= 180.0)
		{
			result -= 360.0;
		}
		return result;
	}

	/// <summary>
	/// Degrees of point around center from Atan2, in the range -180..180; with WPF's downward Y
	/// axis, positive angles run clockwise on screen.
	/// </summary>
	public static double GetAngle(Point point, Point center) => Math.Atan2(point.Y - center.Y, point.X - center.X).ToDegrees();

	/// <summary>
	/// Math.Round rounds half to even, so 45 snapped to 90 gives 0 and 135 gives 180; 50 snapped to
	/// 15 gives 45.
	/// </summary>
	public static double SnapToAngle(double toSnap, double snapAngle) => snapAngle * Math.Round(toSnap / snapAngle);

	/// <summary>
	/// Maps [0, mid] onto the lower half of the cubic and [mid, 1] onto the upper half, then scales
	/// each result back, so the curve passes through (mid, mid) and stays flat at 0 and 1. Example
	/// mid 0.25, x 0.125: remapped to 0.25, cubic 0.15625, scaled to 0.078125.
	/// </summary>
	public static float Smoothstep(this float x, float mid)
	{
		if (x < mid)
		{
			return Remap(Smoothstep(x.Remap(0f, mid, 0f, 0.5f)), 0f, 0.5f, 0f, mid);
		}
		return Remap(Smoothstep(x.Remap(mid, 1f, 0.5f, 1f)), 0.5f, 1f, mid, 1f);
	}

	/// <summary>
	/// Unlike the overload above, the output is not scaled back, so x equal to mid gives 0.5: the
	/// S-curve's midpoint moves to mid.
	/// </summary>
	public static float Smoothstep2(this float x, float mid)
	{
		if (x < mid)
		{
			return Smoothstep(x.Remap(0f, mid, 0f, 0.5f));
		}
		return Smoothstep(x.Remap(mid, 1f, 0.5f, 1f));
	}

	/// <summary>
	/// Clamps x, then runs the lower half of the cubic scaled to end at g0 and the upper half
	/// scaled from g0 to 1; both branches give g0 at x = g0. With g0 of 0, every clamped x takes
	/// the upper branch.
	/// </summary>
	public static float VariableSmoothstep(this float x, float g0)
	{
		if (x < 0f)
		{
			return 0f;
		}
		if (x > 1f)
		{
			return 1f;
		}
		float upperSpan = 1f - g0;
		if (x >= g0)
		{
			return g0 + (Smoothstep(0.5f + (x - g0) / upperSpan * 0.5f) - 0.5f) * (upperSpan / 0.5f);
		}
		return Smoothstep(x / g0 * 0.5f) * (g0 / 0.5f);
	}

	/// <summary>
	/// Counts halvings of the larger side, rounding up, until it reaches 1, plus the base level: 5
	/// goes 3, 2, 1, giving 4 levels; sizes of 1 or less give 1.
	/// </summary>
	public static int PyramidLevelCount(Int32Size sourceSize)
	{
		int size = Math.Max(sourceSize.Width, sourceSize.Height);
		int levelCount = 1;
		while (size > 1)
		{
			levelCount++;
			size = (size + 1) / 2;
		}
		return levelCount;
	}

	/// <summary>
	/// Floor of log2 of the smaller side, e.g. 1000x600 gives 9; this differs from
	/// PyramidLevelCount, which uses the larger side and rounds each halving up.
	/// </summary>
	public static int PyramidLevels(int pixelWidth, int pixelHeight) => (int)Math.Floor(Math.Log(Math.Min(pixelWidth, pixelHeight)) / Math.Log(2.0));

	/// <summary>
	/// Halves both sides, rounding up, level times, but stops once the smaller side reaches 1.
	/// Example 5x3 at level 2: 3x2, then 2x1. Level 0 returns the source size.
	/// </summary>
	public static Int32Size PyramidLevelSize(Int32Size sourceSize, int level)
	{
		Int32Size result = sourceSize;
		int size = Math.Min(sourceSize.Width, sourceSize.Height);
		int currentLevel = 1;
		while (size > 1 && currentLevel <= level)
		{
			currentLevel++;
			size = (size + 1) / 2;
			result = new Int32Size((result.Width + 1) / 2, (result.Height + 1) / 2);
		}
		return result;
	}

	/// <summary>
	/// Recurses toward level 0, doubling the rect at each step, then applies Inflate with
	/// kernelRadius once per level on the way back, that is level + 1 times in level-0 coordinates.
	/// level must be non-negative, or the recursion never reaches its base case. Only the outermost
	/// call clips, because clipToBounds is not passed down.
	/// </summary>
	public static Int32Rect PyramidSourceRect(Int32Size sourceSize, Int32Rect rect, int level, int kernelRadius = 0, bool clipToBounds = false)
	{
		Int32Rect sourceRect = ((level != 0) ? PyramidSourceRect(sourceSize, new Int32Rect(rect.X * 2, rect.Y * 2, rect.Width * 2, rect.Height * 2), level - 1, kernelRadius) : new Int32Rect(rect.X, rect.Y, rect.Width, rect.Height));
		sourceRect = sourceRect.Inflate(kernelRadius, kernelRadius, kernelRadius, kernelRadius);
		if (!clipToBounds)
		{
			return sourceRect;
		}
		return sourceRect.Intersect(new Int32Rect(0, 0, sourceSize.Width, sourceSize.Height));
	}

	/// <summary>
	/// Source footprint of the single pixel (x, y) at the given level.
	/// </summary>
	public static Int32Rect PyramidSourceRect(Int32Size sourceSize, int x, int y, int level, int kernelRadius = 0, bool clipToBounds = false) => PyramidSourceRect(sourceSize, new Int32Rect(x, y, 1, 1), level, kernelRadius, clipToBounds);

	/// <summary>
	/// Converts stops to a linear factor, 2 to the power of exposure: +1 gives 2, -2 gives 1 / 4 =
	/// 0.25.
	/// </summary>
	public static double ExposureToFactor(double exposure)
	{
		if (exposure == 0.0)
		{
			return 1.0;
		}
		if (exposure > 0.0)
		{
			return Math.Pow(2.0, exposure);
		}
		return 1.0 / Math.Pow(2.0, 0.0 - exposure);
	}

	/// <summary>
	/// Multiplies before dividing, so a * b can overflow; a zero argument makes
	/// GreatestCommonDivisor return 0, and the division then throws DivideByZeroException. Mixed
	/// signs give a negative result.
	/// </summary>
	public static int LowestCommonMultiple(int a, int b) => a * b / GreatestCommonDivisor(a, b);

	/// <summary>
	/// Euclid's algorithm on absolute values, with the larger value first. Example 12, 18: swapped
	/// to 18, 12; remainder 6; then 12 % 6 is 0, so the result is 6. Either argument zero returns
	/// 0.
	/// </summary>
	public static int GreatestCommonDivisor(int a, int b)
	{
		if (a == 0 || b == 0)
		{
			return 0;
		}
		if (a < 0)
		{
			a = -a;
		}
		if (b < 0)
		{
			b = -b;
		}
		if (b > a)
		{
			int swap = a;
			a = b;
			b = swap;
		}
		while (true)
		{
			int remainder = a % b;
			if (remainder == 0)
			{
				break;
			}
			a = b;
			b = remainder;
		}
		return b;
	}

	/// <summary>
	/// Quadratic Bernstein weights (1-t)^2, 2t(1-t) and t^2. a holds 1 - t while b is computed (t(1
	/// - 2t) + t = 2t(1-t)), and is squared only afterwards.
	/// </summary>
	public static void Bezier(double t, out double a, out double b, out double c)
	{
		a = 1.0 - t;
		b = t * (a - t) + t;
		a *= a;
		c = t * t;
	}

	/// <summary>
	/// Cubic Bernstein weights (1-t)^3, 3t(1-t)^2, 3t^2(1-t) and t^3; b must be taken while a is
	/// still (1-t)^2.
	/// </summary>
	public static void Bezier(double t, out double a, out double b, out double c, out double d)
	{
		double oneMinusT = 1.0 - t;
		double tSquared = t * t;
		a = oneMinusT * oneMinusT;
		b = a * t * 3.0;
		a *= oneMinusT;
		c = oneMinusT * tSquared * 3.0;
		d = tSquared * t;
	}

	/// <summary>
	/// Bilinear corner weights (1-u)(1-v), u(1-v), (1-u)v and uv, which sum to 1; c serves as 1 - u
	/// for a before being multiplied by v.
	/// </summary>
	public static void Bilin(double u, double v, out double a, out double b, out double c, out double d)
	{
		a = 1.0 - v;
		b = a * u;
		c = 1.0 - u;
		a *= c;
		c *= v;
		d = u * v;
	}

	/// <summary>
	/// At a sine of zero the division gives an infinite result rather than throwing.
	/// </summary>
	public static double Cot(double angle) => Math.Cos(angle) / Math.Sin(angle);

	public static double Radians(double angle) => angle * Math.PI / 180.0;

	public static double Degrees(double angle) => angle * 180.0 / Math.PI;

	/// <summary>
	/// Rounds half away from zero, unlike Math.Round: 2.5 gives 3 and -2.5 gives -3.
	/// </summary>
	public static int Round(double x) => (int)((x < 0.0) ? (x - 0.5) : (x + 0.5));

	public static int FloatToInt(float x) => (int)((x < 0f) ? (x - 0.5f) : (x + 0.5f));

	/// <summary>
	/// Rounds non-negative inputs half up; the ushort result is widened to int.
	/// </summary>
	public static int FloatToUShort(float x) => (ushort)(x + 0.5f);

	/// <summary>
	/// Normalizes x to [min, max], then applies the clamped cubic.
	/// </summary>
	public static double Smoothstep(this double x, double min, double max) => ((x - min) / (max - min)).Smoothstep();

	public static float Smoothstep(this float x, float min, float max) => ((x - min) / (max - min)).Smoothstep();

	/// <summary>
	/// Linear contrast about pivot g0 without clamping: x 0.7, g0 0.5, alpha 2 gives 0.9.
	/// </summary>
	public static float Contrast(this float x, float g0, float alpha)
	{
		x -= g0;
		x *= alpha;
		x += g0;
		return x;
	}

	/// <summary>
	/// Power curve on each side of g0, normalized by the distance to 0 or 1, so 0, g0 and 1 stay
	/// fixed; alpha above 1 pulls values toward g0. Example g0 0.5, alpha 2, x 0.25: 0.5 - 0.5 *
	/// 0.25 = 0.375.
	/// </summary>
	public static float ContrastPow(this float x, float g0, float alpha)
	{
		float distance = Math.Abs(x - g0);
		if (x < g0)
		{
			return g0 - g0 * (float)Math.Pow(distance / g0, alpha);
		}
		return g0 + (1f - g0) * (float)Math.Pow(distance / (1f - g0), alpha);
	}

	/// <summary>
	/// Within sigmaR of g0 the offset follows a power curve; beyond it, a line of slope beta
	/// continues from sigmaR, so both branches meet at distance sigmaR. Example g0 0.5, sigmaR 0.1,
	/// alpha 0.5, x 0.525: 0.5 + 0.1 * sqrt(0.25) = 0.55.
	/// </summary>
	public static float LocalLaplacianRemap(float x, float g0, float sigmaR, float alpha, float beta)
	{
		float offset = x - g0;
		float distance = Math.Abs(offset);
		if (distance <= sigmaR)
		{
			return g0 + (float)Math.Sign(offset) * sigmaR * (float)Math.Pow(distance / sigmaR, alpha);
		}
		return g0 + (float)Math.Sign(offset) * (beta * (distance - sigmaR) + sigmaR);
	}

	/// <summary>
	/// Clamped cubic 3x^2 - 2x^3 with zero slope at 0 and 1: x 0.25 gives 0.15625.
	/// </summary>
	public static double Smoothstep(this double x)
	{
		if (x < 0.0)
		{
			return 0.0;
		}
		if (x > 1.0)
		{
			return 1.0;
		}
		double xSquared = x * x;
		double xCubed = x * xSquared;
		return -2.0 * xCubed + 3.0 * xSquared;
	}

	public static float Smoothstep(this float x)
	{
		if (x < 0.0)
		{
			return 0f;
		}
		if (x > 1f)
		{
			return 1f;
		}
		float xSquared = x * x;
		float xCubed = x * xSquared;
		return -2f * xCubed + 3f * xSquared;
	}

	/// <summary>
	/// Always in [0, 1), even for negatives: -1.25 gives 0.75.
	/// </summary>
	public static double Frac(double x) => x - Math.Floor(x);

	public static double Lerp(this double x, double y, double s) => x + s * (y - x);

	/// <summary>
	/// Holds x until s reaches smin, then ramps to y at s = 1; s above 1 extrapolates.
	/// </summary>
	public static double LerpMin(this double x, double y, double s, double smin)
	{
		if (s <= smin)
		{
			return x;
		}
		return x + (y - x) * ((s - smin) / (1.0 - smin));
	}

	/// <summary>
	/// Ramps from x at s = 0 to y at smax, then holds y; negative s extrapolates.
	/// </summary>
	public static double LerpMax(this double x, double y, double s, double smax)
	{
		if (s >= smax)
		{
			return y;
		}
		return x + (y - x) * (s / smax);
	}

	/// <summary>
	/// Clamped on both ends: smin 0.2, smax 0.6, s 0.5 lands 75% of the way from x to y.
	/// </summary>
	public static double LerpRange(this double x, double y, double s, double smin, double smax)
	{
		if (s <= smin)
		{
			return x;
		}
		if (s >= smax)
		{
			return y;
		}
		return x + (y - x) * ((s - smin) / (smax - smin));
	}

	public static float Lerp(this float x, float y, float s) => x + s * (y - x);

	/// <summary>
	/// Trapezoid profile: y0 at or below s0, linear ramp to y1 at s1, flat y1 through s2, ramp to
	/// y2 at s3, then y2; expects s0 &lt; s1 &lt;= s2 &lt; s3. Example y 0, 1, 0 with s 0, 0.25,
	/// 0.75, 1 and s = 0.125: 1 - 0.5 = 0.5.
	/// </summary>
	public static float LerpSpecial(this float x, float y0, float y1, float y2, float s, float s0, float s1, float s2, float s3)
	{
		if (s <= s0)
		{
			return y0;
		}
		if (s >= s3)
		{
			return y2;
		}
		if (!(s < s1))
		{
			if (!(s > s2))
			{
				return y1;
			}
			return y1 + (y2 - y1) * ((s - s2) / (s3 - s2));
		}
		return y1 + (y0 - y1) * ((s - s1) / (s0 - s1));
	}

	public static float LerpMin(this float x, float y, float s, float smin)
	{
		if (s <= smin)
		{
			return x;
		}
		return x + (y - x) * ((s - smin) / (1f - smin));
	}

	public static float LerpMax(this float x, float y, float s, float smax)
	{
		if (s >= smax)
		{
			return y;
		}
		return x + (y - x) * (s / smax);
	}

	public static float LerpRange(this float x, float y, float s, float smin, float smax)
	{
		if (s <= smin)
		{
			return x;
		}
		if (s >= smax)
		{
			return y;
		}
		return x + (y - x) * ((s - smin) / (smax - smin));
	}

	/// <summary>
	/// y - x is taken as int, so a falling range works, and 0.5 is added before truncation to
	/// round: 10 toward 0 at 0.25 gives 8.
	/// </summary>
	public static ushort Lerp(this ushort x, ushort y, float s) => (ushort)(x + s * (float)(y - x) + 0.5f);

	/// <summary>
	/// Bisects [t0, t1] until the 1D cubic Bezier is within 0.0001 of time, narrowing the caller's
	/// bounds through ref. It assumes an increasing curve whose values at t0 and t1 bracket time,
	/// since recursion ends only when the tolerance is met.
	/// </summary>
	public static double Bezier2Time(double x0, double x1, double x2, double x3, double time, ref double t0, ref double t1)
	{
		double tMid = t0 + (t1 - t0) * 0.5;
		double value = Bezier(x0, x1, x2, x3, tMid);
		if (!(Math.Abs(time - value) > 0.0001))
		{
			return tMid;
		}
		if (value > time)
		{
			t1 = tMid;
		}
		else
		{
			t0 = tMid;
		}
		return Bezier2Time(x0, x1, x2, x3, time, ref t0, ref t1);
	}

	/// <summary>
	/// min is tested first, so if min exceeds max, inputs below min give min and all others give
	/// max.
	/// </summary>
	public static double Clamp(double x, double min, double max)
	{
		if (x < min)
		{
			return min;
		}
		if (x > max)
		{
			return max;
		}
		return x;
	}

	public static int Clamp(int x, int min, int max)
	{
		if (x < min)
		{
			return min;
		}
		if (x > max)
		{
			return max;
		}
		return x;
	}

	public static double Saturate(double x)
	{
		if (x < 0.0)
		{
			return 0.0;
		}
		if (x > 1.0)
		{
			return 1.0;
		}
		return x;
	}

	/// <summary>
	/// Inverse lerp without clamping: 5 in [0, 10] gives 0.5.
	/// </summary>
	public static double Remap(this double x, double min, double max) => (x - min) / (max - min);

	public static float Remap(this float x, float min, float max) => (x - min) / (max - min);

	/// <summary>
	/// Unclamped linear map: 5 from [0, 10] to [100, 200] gives 150.
	/// </summary>
	public static double Remap(this double value, double minIn, double maxIn, double minOut, double maxOut) => minOut + (value - minIn) / (maxIn - minIn) * (maxOut - minOut);

	public static float Remap(this float value, float minIn, float maxIn, float minOut, float maxOut) => minOut + (value - minIn) / (maxIn - minIn) * (maxOut - minOut);

	/// <summary>
	/// Wraps x into [min, max) with floor, which handles negatives: 370 in [-180, 180) gives 370 -
	/// 360 = 10. A non-positive span throws.
	/// </summary>
	public static double Range(double x, double min, double max)
	{
		double period = max - min;
		if (period <= 0.0)
		{
			throw new ArgumentException("Invalid range.");
		}
		return x - period * Math.Floor((x - min) / period);
	}

	/// <summary>
	/// Also reports the number of periods removed, rounded to absorb float error: -190 in [-180,
	/// 180) gives 170 with i = -1.
	/// </summary>
	public static double Range(double x, double min, double max, out int i)
	{
		double period = max - min;
		if (period <= 0.0)
		{
			throw new ArgumentException("Invalid range.");
		}
		double wrapped = x - period * Math.Floor((x - min) / period);
		i = Round((x - wrapped) / period);
		return wrapped;
	}

	/// <summary>
	/// Cubic Hermite basis for start point, end point, start tangent and end tangent: h2 = 3t^2 -
	/// 2t^3, h1 = 1 - h2, h4 = t^3 - t^2 and h3 = t^3 - 2t^2 + t, each derived from the one
	/// computed before it.
	/// </summary>
	public static void Hermite(double t, out double h1, out double h2, out double h3, out double h4)
	{
		double tSquared = t * t;
		double tCubed = t * tSquared;
		h2 = 3.0 * tSquared - tCubed - tCubed;
		h1 = 1.0 - h2;
		h4 = tCubed - tSquared;
		h3 = h4 - tSquared + t;
	}

	/// <summary>
	/// Coefficient form of a 1D cubic Bezier. Example 0, 0, 1, 1 at t 0.5: c1 = 0, c2 = 3, cubic
	/// term -2, result -0.25 + 0.75 = 0.5.
	/// </summary>
	public static double Bezier(double x0, double x1, double x2, double x3, double t)
	{
		double tSquared = t * t;
		double tCubed = t * tSquared;
		double c1 = 3.0 * (x1 - x0);
		double c2 = 3.0 * (x2 - x1) - c1;
		return (x3 - x0 - c1 - c2) * tCubed + c2 * tSquared + c1 * t + x0;
	}

	/// <summary>
	/// Adds half a step in x's direction, then truncates toward zero via the int cast, so halves
	/// round away from zero: 7.5 to 5 gives 10, -7.5 gives -10, and 6 gives 5.
	/// </summary>
	public static double NearestMultiple(double x, double divisor)
	{
		double halfStep = ((x < 0.0) ? (0.0 - divisor) : divisor) * 0.5;
		return (int)((x + halfStep) / divisor) * divisor;
	}

	/// <summary>
	/// Clamps to [0, 1] and truncates after scaling rather than rounding, so 0.999 gives 254.
	/// </summary>
	public static byte FloatToByte(float f) => (byte)((f < 0f) ? 0f : ((f > 1f) ? 255f : (f * 255f)));

	/// <summary>
	/// Point on a 2D cubic with endpoints A and B and controls D and E, in that argument order, at
	/// parameter fractionLength.
	/// </summary>
	public static void Bezier(double fractionLength, double Ax, double Ay, double Bx, double By, double Dx, double Dy, double Ex, double Ey, out double Cx, out double Cy)
	{
		double inverse = 1.0 - fractionLength;
		double inverseSquared = inverse * inverse;
		double inverseCubed = inverseSquared * inverse;
		Cx = Ax * inverseCubed + Dx * 3.0 * fractionLength * inverseSquared + Ex * 3.0 * Math.Pow(fractionLength, 2.0) * inverse + Bx * Math.Pow(fractionLength, 3.0);
		Cy = Ay * inverseCubed + Dy * 3.0 * fractionLength * inverseSquared + Ey * 3.0 * Math.Pow(fractionLength, 2.0) * inverse + By * Math.Pow(fractionLength, 3.0);
	}

	/// <summary>
	/// Point on a 2D quadratic from A to B with control D.
	/// </summary>
	public static void BezierQuadratic(double fractionLength, double Ax, double Ay, double Bx, double By, double Dx, double Dy, out double Cx, out double Cy)
	{
		double inverse = 1.0 - fractionLength;
		double inverseSquared = inverse * inverse;
		Cx = inverseSquared * Ax + 2.0 * fractionLength * inverse * Dx + Math.Pow(fractionLength, 2.0) * Bx;
		Cy = inverseSquared * Ay + 2.0 * fractionLength * inverse * Dy + Math.Pow(fractionLength, 2.0) * By;
	}

	/// <summary>
	/// De Casteljau split at pos: X lies on A-D, R between X and the D-E midpoint, and C on the
	/// curve, so A, X, R and C are the control points of the left piece.
	/// </summary>
	public static void BezierGetLeftPart(double pos, double Ax, double Ay, double Bx, double By, double Dx, double Dy, double Ex, double Ey, out double Xx, out double Xy, out double Rx, out double Ry, out double Cx, out double Cy)
	{
		double inverse = 1.0 - pos;
		Xx = Ax * inverse + Dx * pos;
		Xy = Ay * inverse + Dy * pos;
		double midX = Dx * inverse + Ex * pos;
		double midY = Dy * inverse + Ey * pos;
		Rx = Xx * inverse + midX * pos;
		Ry = Xy * inverse + midY * pos;
		double inverseSquared = inverse * inverse;
		double inverseCubed = inverseSquared * inverse;
		Cx = Ax * inverseCubed + Dx * 3.0 * pos * inverseSquared + Ex * 3.0 * Math.Pow(pos, 2.0) * inverse + Bx * Math.Pow(pos, 3.0);
		Cy = Ay * inverseCubed + Dy * 3.0 * pos * inverseSquared + Ey * 3.0 * Math.Pow(pos, 2.0) * inverse + By * Math.Pow(pos, 3.0);
	}

	/// <summary>
	/// Mirror of BezierGetLeftPart: Y lies on E-B, S between the D-E midpoint and Y, and C, S, Y
	/// and B form the right piece; C matches the left part's C for the same pos.
	/// </summary>
	public static void BezierGetRightPart(double pos, double Ax, double Ay, double Bx, double By, double Dx, double Dy, double Ex, double Ey, out double Yx, out double Yy, out double Sx, out double Sy, out double Cx, out double Cy)
	{
		double inverse = 1.0 - pos;
		Yx = Ex * inverse + Bx * pos;
		Yy = Ey * inverse + By * pos;
		double midX = Dx * inverse + Ex * pos;
		double midY = Dy * inverse + Ey * pos;
		Sx = midX * inverse + Yx * pos;
		Sy = midY * inverse + Yy * pos;
		Cx = Ax * Math.Pow(inverse, 3.0) + Dx * 3.0 * pos * Math.Pow(inverse, 2.0) + Ex * 3.0 * Math.Pow(pos, 2.0) * inverse + Bx * Math.Pow(pos, 3.0);
		Cy = Ay * Math.Pow(inverse, 3.0) + Dy * 3.0 * pos * Math.Pow(inverse, 2.0) + Ey * 3.0 * Math.Pow(pos, 2.0) * inverse + By * Math.Pow(pos, 3.0);
	}

	/// <summary>
	/// Degree elevation that keeps the curve exact: P1 lies two thirds of the way from P0 to the
	/// control, P2 two thirds of the way from P3 to the control, and P0 carries over.
	/// </summary>
	public static void BezierQuadraticToCubic(double P0x, double P0y, double ctrlX, double ctrlY, double lastPtX, double lastPtY, out double P1x, out double P1y, out double P2x, out double P2y, out double P3x, out double P3y)
	{
		P3x = lastPtX;
		P3y = lastPtY;
		P1x = P0x + 0.6666666666666666 * (ctrlX - P0x);
		P1y = P0y + 0.6666666666666666 * (ctrlY - P0y);
		P2x = ctrlX + 0.3333333333333333 * (P3x - ctrlX);
		P2y = ctrlY + 0.3333333333333333 * (P3y - ctrlY);
	}

	/// <summary>
	/// The ratio is forced to 1 or more and the long side follows the box's long side; the result
	/// is the largest such rectangle inside size. Example 400x300 at 16:9: height min(225, 300)
	/// gives 400x225.
	/// </summary>
	public static Size Constrain(this Rational Aspect, Size size)
	{
		double ratio = Aspect.ToDouble();
		if (ratio < 1.0)
		{
			ratio = 1.0 / ratio;
		}
		if (size.Width >= size.Height)
		{
			double height = Math.Min(size.Width / ratio, size.Height);
			return new Size(height * ratio, height);
		}
		double width = Math.Min(size.Width, size.Height / ratio);
		return new Size(width, width * ratio);
	}

	/// <summary>
	/// Smallest rectangle of that ratio covering size: 400x300 at 16:9 gives about 533x300.
	/// </summary>
	public static Size ConstrainUniformToFill(this Rational Aspect, Size size)
	{
		double ratio = Aspect.ToDouble();
		if (ratio < 1.0)
		{
			ratio = 1.0 / ratio;
		}
		if (size.Width >= size.Height)
		{
			double height = Math.Max(size.Width / ratio, size.Height);
			return new Size(height * ratio, height);
		}
		double width = Math.Max(size.Width, size.Height / ratio);
		return new Size(width, width * ratio);
	}

	/// <summary>
	/// Rotates the image rectangle by angle degrees about its center.
	/// </summary>
	public static Frustum GetCropFrustum(int pixelWidth, int pixelHeight, double angle)
	{
		Frustum frustum = new Frustum(new Rect(0.0, 0.0, pixelWidth, pixelHeight));
		Matrix rotation = Matrix.Identity;
		rotation.RotateAt(angle, (double)pixelWidth * 0.5, (double)pixelHeight * 0.5);
		frustum.Transform(rotation);
		return frustum;
	}

	public static Size GetMaxCropSize(double angle, int pixelWidth, int pixelHeight, Rational aspect) => GetCropCoordinates(angle, pixelWidth, pixelHeight, aspect).Size;

	/// <summary>
	/// Without rotation, returns the aspect crop centered in the image. Otherwise it builds an
	/// aspect-ratio rectangle that fills the rotated bounds around the image center, takes its
	/// diagonal (chosen by orientation and rotation sign), and intersects it with the rotated
	/// crop's long edges. Both hits lie on a diagonal of that aspect rectangle, symmetric about the
	/// center, so they give opposite corners of the result; if either hit is missing, the centered
	/// crop is returned.
	/// </summary>
	public static Rect GetCropCoordinates(double angle, int pixelWidth, int pixelHeight, Rational aspect)
	{
		Size size = aspect.Constrain(new Size(pixelWidth, pixelHeight));
		Rect imageRect = new Rect(0.0, 0.0, pixelWidth, pixelHeight);
		Rect centeredCrop = new Rect(((double)pixelWidth - size.Width) * 0.5, ((double)pixelHeight - size.Height) * 0.5, size.Width, size.Height);
		if (angle == 0.0)
		{
			return centeredCrop;
		}
		RotateTransform rotateTransform = new RotateTransform(angle, (double)pixelWidth * 0.5, (double)pixelHeight * 0.5);
		Rect rotatedBounds = rotateTransform.TransformBounds(imageRect);
		Size fillSize = aspect.ConstrainUniformToFill(rotatedBounds.Size);
		rotatedBounds = new Rect(rotatedBounds.Center().X - fillSize.Width * 0.5, rotatedBounds.Center().Y - fillSize.Height * 0.5, fillSize.Width, fillSize.Height);
		Segment diagonal;
		Segment firstEdge;
		Segment secondEdge;
		if (pixelWidth > pixelHeight)
		{
			if (angle > 0.0)
			{
				diagonal = new Segment(rotatedBounds.TopRight, rotatedBounds.BottomLeft);
				firstEdge = new Segment(rotateTransform.Transform(centeredCrop.TopLeft), rotateTransform.Transform(centeredCrop.TopRight));
				secondEdge = new Segment(rotateTransform.Transform(centeredCrop.BottomLeft), rotateTransform.Transform(centeredCrop.BottomRight));
			}
			else
			{
				diagonal = new Segment(rotatedBounds.TopLeft, rotatedBounds.BottomRight);
				firstEdge = new Segment(rotateTransform.Transform(centeredCrop.TopLeft), rotateTransform.Transform(centeredCrop.TopRight));
				secondEdge = new Segment(rotateTransform.Transform(centeredCrop.BottomLeft), rotateTransform.Transform(centeredCrop.BottomRight));
			}
		}
		else if (angle > 0.0)
		{
			diagonal = new Segment(rotatedBounds.TopLeft, rotatedBounds.BottomRight);
			firstEdge = new Segment(rotateTransform.Transform(centeredCrop.TopLeft), rotateTransform.Transform(centeredCrop.BottomLeft));
			secondEdge = new Segment(rotateTransform.Transform(centeredCrop.TopRight), rotateTransform.Transform(centeredCrop.BottomRight));
		}
		else
		{
			diagonal = new Segment(rotatedBounds.TopRight, rotatedBounds.BottomLeft);
			firstEdge = new Segment(rotateTransform.Transform(centeredCrop.TopLeft), rotateTransform.Transform(centeredCrop.BottomLeft));
			secondEdge = new Segment(rotateTransform.Transform(centeredCrop.TopRight), rotateTransform.Transform(centeredCrop.BottomRight));
		}
		Point? firstCorner = diagonal.IntersectWithSegment(firstEdge);
		Point? secondCorner = diagonal.IntersectWithSegment(secondEdge);
		if (firstCorner.HasValue && secondCorner.HasValue)
		{
			return new Rect(firstCorner.Value, secondCorner.Value);
		}
		return centeredCrop;
	}
}
