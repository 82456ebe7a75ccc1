using System.Runtime.CompilerServices;

namespace System;

#nullable disable

/// <summary>
/// Helper methods for float type
/// </summary>
public static class FloatExtensions
{
    /// <summary>
    /// This is the spacing of float values just above 1.0. The comparison helpers scale it to get
    /// their tolerances.
    /// </summary>
    internal static readonly float FloatEpsilon = 1.1920929e-07f;
    /// <summary>
    /// This is 2^24 - 1, the range within which a float still represents every integer exactly.
    /// </summary>
    internal static readonly float FloatMaxRange = 16777215;
    /// <summary>
    /// The reciprocal is stored once so the divide-by-zero check multiplies instead of dividing.
    /// </summary>
    internal static readonly float FloatMaxRangeRcp = 1.0f / FloatMaxRange;

    /// <summary>
    /// Convert a value in millimeters as a textual representation.
    /// </summary>
    /// <param name="focalLength">The focal length in int.</param>
    /// <param name="cropFactor">CropFactor.</param>
    /// <returns>Returns a textual representation of focal length.</returns>
    public static string ToFocalLengthString(this int focalLength, float cropFactor = 1) => focalLength <= 0 ? null : $"{focalLength} mm";

    /// <summary>
    /// Convert a value in millimeters as a textual representation.
    /// </summary>
    /// <param name="focalLength">The focal length in float.</param>
    /// <param name="cropFactor">CropFactor.</param>
    /// <returns>Returns a textual representation of focal length.</returns>
    public static string ToFocalLengthString(this float focalLength, float cropFactor = 1) => focalLength <= 0 ? null : string.Format("{0:0.#} mm", focalLength);

    /// <summary>
    /// Convert a value in millimeters as a textual representation.
    /// </summary>
    /// <param name="focalLength">The focal length in double.</param>
    /// <param name="cropFactor">CropFactor.</param>
    /// <returns>Returns a textual representation of focal length.</returns>
    public static string ToFocalLengthString(this double focalLength, float cropFactor = 1) => focalLength <= 0 ? null : string.Format("{0:F0} mm", focalLength);

    /// <summary>
    /// Convert a value in ISO as a textual representation.
    /// </summary>
    /// <param name="iso">ISO value to convert.</param>
    /// <returns>Returns a textual representation of ISO value.</returns>
    public static string ToISOString(this int iso) => iso <= 0 ? null : $"ISO {iso}";

    /// <summary>
    /// Convert a value in F number as a textual representation.
    /// </summary>
    /// <param name="aperture">Aperture value in float.</param>
    /// <returns>Returns a textual representation of aperture value.</returns>
    public static string ToApertureString(this float aperture) => aperture <= 0 ? null : "ƒ/" + string.Format("{0:0.#}", aperture);

    /// <summary>
    /// Convert a value in F number as a textual representation.
    /// </summary>
    /// <param name="aperture">Aperture value in double.</param>
    /// <returns>Returns a textual representation of aperture value.</returns>
    public static string ToApertureString(this double aperture) => aperture <= 0 ? null : "ƒ/" + string.Format("{0:0.#}", aperture);

    /// <summary>
    /// Convert a value in seconds as a textual representation.
    /// </summary>
    /// <param name="seconds">Value to convert in float.</param>
    /// <param name="unit">Include a unit?</param>
    /// <returns>Returns a textual representation of shutter speed value.</returns>
    public static string ToShutterSpeedString(this float seconds, bool unit = true)
    {
        // Zero, negative and NaN-free non-positive values mean no exposure data, so the result is
        // null rather than text.
        if (seconds <= 0)
            return null;

        // Exposures of one second or longer keep their fractional value, so 2.5 prints "2.5 s".
        if (seconds >= 1)
            return string.Format(unit ? "{0:0.#} s" : "{0:0.#}", seconds);

        // Only values strictly between 0 and 1 reach here, so the inverse is greater than 1. For
        // example, 0.004 s gives 250 and prints "1/250 s".
        var floatingInverse = 1 / seconds;
        var inverse = (int)Math.Round(floatingInverse);
        // Rounding can bring the inverse down to 1, as with 0.7 s (1.43 rounds to 1). That case
        // prints "1 s" rather than "1/1 s". A value of 0.6 gives 1.67, which rounds to 2 and
        // prints "1/2 s".
        return inverse == 1 ? unit ? "1 s" : "1" : unit ? $"1/{inverse} s" : $"1/{inverse}";
    }

    /// <summary>
    /// Convert a value in seconds as a textual representation.
    /// </summary>
    /// <param name="seconds">Value to convert in double.</param>
    /// <param name="unit">Include a unit?</param>
    /// <returns>Returns a textual representation of shutter speed value.</returns>
    public static string ToShutterSpeedString(this double seconds, bool unit = true)
    {
        // Non-positive input returns null so that callers can treat it as missing exposure data.
        if (seconds <= 0)
            return null;

        // Exposures of one second or longer print as plain seconds with one optional decimal.
        if (seconds >= 1)
            return string.Format(unit ? "{0:0.#} s" : "{0:0.#}", seconds);

        // Only values strictly between 0 and 1 reach here. For example, 0.004 s inverts to 250 and
        // prints "1/250 s".
        var floatingInverse = 1 / seconds;
        var inverse = (int)Math.Round(floatingInverse);
        // A value such as 0.7 s rounds its inverse to 1 and prints "1 s", never "1/1 s".
        return inverse == 1 ? unit ? "1 s" : "1" : unit ? $"1/{inverse} s" : $"1/{inverse}";
    }

    /// <summary>
    /// Returns true if parameters are considered to be approximately equal, otherwise returns false.
    /// </summary>
    /// <param name="a">The first value.</param>
    /// <param name="b">The second value.</param>
    /// <returns>true if parameters are considered to be approximately equal, otherwise returns false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsClose(this float a, float b)
    {
        // Exact equality is tested first so that equal infinities count as close; their difference
        // would be NaN and fail the range test below.
        if (a == b)
            return true;

        // The tolerance scales with the size of the operands, and the extra 10 sets a floor near
        // zero of about 1.2e-6. For example, with a = 1000 and b = 1000.0001 the tolerance is 2010
        // * 1.19e-7 ≈ 2.4e-4, so a difference of 1e-4 counts as close.
        var epsilon = (Abs(a) + Abs(b) + 10.0f) * FloatEpsilon;
        var difference = a - b;
        // Both bounds are strict, so a difference exactly equal to epsilon is not close. A NaN
        // operand fails both comparisons and returns false.
        return -epsilon < difference && epsilon > difference;
    }

    /// <summary>
    /// Returns true if value is considered to be approximately one, otherwise returns false.
    /// </summary>
    /// <param name="a">The value to be tested.</param>
    /// <returns>true if value is considered to be approximately one, otherwise returns false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsOne(this float a) => Abs(a - 1.0f) < 10.0f * FloatEpsilon;

    /// <summary>
    /// Returns true if value is considered to be approximately zero, otherwise returns false.
    /// </summary>
    /// <param name="a">The value to be tested.</param>
    /// <returns>true if value is considered to be approximately zero, otherwise returns false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsZero(this float a) => Abs(a) < 10.0f * FloatEpsilon;

    /// <summary>
    /// Returns true if value is considered to be approximately zero, otherwise returns false.
    /// </summary>
    /// <param name="a">The value to be tested.</param>
    /// <returns>true if value is considered to be approximately zero, otherwise returns false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsNearlyZero(this float a) => Abs(a) < 10.0f * FloatEpsilon;

    /// <summary>
    /// Check that dividing <paramref name="numerator"/> by <paramref name="denominator"/> will not result in an error
    /// due to plain precision issues.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsCloseToDivideByZero(this float numerator, float denominator) => Abs(denominator) <= Abs(numerator) * FloatMaxRangeRcp;

    /// <summary>
    /// Returns the absolute value of a float number.
    /// </summary>
    /// <param name="value">A number that is greater than or equal to MinValue, but less than or equal to MaxValue.</param>
    /// <returns>A float number, x, such that 0 ≤ x ≤MaxValue.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Abs(this float value) => value < 0 ? -value : value;

    /// <summary>
    /// Returns the square of the specified number.
    /// </summary>
    /// <param name="value">The float to square.</param>
    /// <returns>The square of value, or value * value.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Square(this float value) => value * value;

    /// <summary>
    /// Clamps a value in a range given by minimum and maximum.
    /// </summary>
    /// <param name="value">The value to clamp.</param>
    /// <param name="min">The minimum that the clamped value will represent.</param>
    /// <param name="max">The maximum that the clamped value will represent.</param>
    /// <returns>The value clamped to the minimum when value is less than it,
    /// to the maximum when value is greater than it,
    /// and unchanged otherwise.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Clamp(this float value, float min, float max) => value < min ? min : value > max ? max : value;

    /// <summary>
    /// Clamps a value in the range of 0 to 1
    /// </summary>
    /// <param name="value">The value to clamp.</param>
    /// <returns>The value clamped to the minimum 0 when value is less than it,
    /// to the maximum 1 when value is greater than it,
    /// and unchanged otherwise.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Saturate(this float value) => value < 0 ? 0 : value > 1 ? 1 : value;

    /// <summary>
    /// Returns the logarithm of the specified number.
    /// Number can be > 0
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float LinToLog(this float lin) => (float)System.Math.Log10(System.Math.Max(0.0f, lin) + 1e-16f);

    /// <summary>
    /// Returns the logarithm of the specified number.
    /// Number can be > 0
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float LinToLog(this float lin, float midtones, float eps) => (float)System.Math.Log10(System.Math.Max(0.0f, lin / midtones) + eps);

    /// <summary>
    /// Returns the exponential of the specified number.
    /// Number can be >= 0
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float LogToLin(this float log) => (float)System.Math.Max(0.0, System.Math.Pow(10.0, log) - 1e-16f);

    /// <summary>
    /// Returns the exponential of the specified number.
    /// Number can be >= 0
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float LogToLin(this float log, float midtones, float eps) => (float)System.Math.Max(0.0, System.Math.Pow(10.0, log) * midtones - eps);

    /// <summary>
    /// Returns the amount of shadow for a given value
    /// Will return zero for high light values
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Shadows(this float x, float amount) => amount * 5.0f * x * (float)System.Math.Exp(-14.0 * System.Math.Pow(x, 1.6));

    /// <summary>
    /// Returns the amount of highlight for a given value
    /// Will return zero for dark values
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Highlights(this float x, float amount) => (1.0f - x).Shadows(amount);

    /// <summary>
    /// Convert from sRGB to linear RGB
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToLinearRGB(this float srgb)
    {
        // Negative input is clamped to 0 and input of 1 or more to 1, so the result always lies in
        // [0, 1].
        if (srgb <= 0)
            return 0;

        // Below this threshold sRGB uses a linear segment instead of the power curve, which avoids
        // the steep slope of the curve near zero.
        if (srgb <= 0.04045)
            return srgb / 12.92f;

        // The power curve maps sRGB 0.5 to ((0.5 + 0.055) / 1.055)^2.4 ≈ 0.214 linear.
        if (srgb < 1)
            return (float)Math.Pow((srgb + 0.055) / 1.055, 2.4);

        return 1;
    }

    /// <summary>
    /// Convert from sRGB to linear RGB, preserving the sign of the parameter
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToLinearRGBSafe(this float srgb)
    {
        // Zero returns early; the sign mirroring below would otherwise recurse on -0.
        if (srgb == 0)
            return 0;

        // The curve is applied to the magnitude and the sign is restored, which keeps out-of-gamut
        // negative values continuous. No clamping is done above 1.
        if (srgb < 0)
            return -ToLinearRGBSafe(-srgb);

        if (srgb <= 0.04045)
            return srgb / 12.92f;

        // Values above 1 are extrapolated along the same curve rather than clipped.
        return (float)Math.Pow((srgb + 0.055) / 1.055, 2.4);
    }

    /// <summary>
    /// Convert from linear RGB to sRGB
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToSRGB(this float linear)
    {
        // Output is clamped to [0, 1] just as it is in the sRGB-to-linear conversion.
        if (linear <= 0)
            return 0;

        // This threshold is the inverse of the 0.04045 sRGB threshold, since 0.04045 / 12.92 ≈
        // 0.0031308. It keeps the two conversions consistent.
        if (linear <= 0.0031308f)
            return linear * 12.92f;

        // The output is the inverse of the power curve. For example, linear 0.214 maps back to
        // about 0.5.
        if (linear < 1)
            return 1.055f * (float)Math.Pow(linear, 1 / 2.4) - 0.055f;

        return 1;
    }

    /// <summary>
    /// Convert from linear RGB to sRGB, preserving the sign of the parameter
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToSRGBSafe(this float linear)
    {
        // Zero returns early so that -0 does not enter the sign mirroring.
        if (linear == 0)
            return 0;

        // The sign is mirrored so that negative linear values convert symmetrically. Nothing is
        // clamped above 1.
        if (linear < 0)
            return -ToSRGBSafe(-linear);

        if (linear <= 0.0031308f)
            return linear * 12.92f;

        // Input above 1 continues along the curve, giving sRGB values above 1.
        return 1.055f * (float)Math.Pow(linear, 1 / 2.4) - 0.055f;
    }

    /// <summary>
    /// Compares two floating numbers.
    /// </summary>
    /// <returns>Smaller of the two numbers</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Min(this float value, float value2) => value < value2 ? value : value2;

    /// <summary>
    /// Compares two floating numbers.
    /// </summary>
    /// <returns>Bigger of the two numbers</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float Max(this float value, float value2) => value > value2 ? value : value2;

    /// <summary>
    /// Radians to Degree
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToDegrees(this float x) => x * 57.29578f;

    /// <summary>
    /// Degree to Radians
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float ToRadians(this float x) => x * 0.017453292f;
}
