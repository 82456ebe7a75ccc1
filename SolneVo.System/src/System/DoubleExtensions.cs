using System.Runtime.CompilerServices;

namespace System;

#nullable disable

/// <summary>
/// Helper methods for double to int converstion
/// </summary>
public static class DoubleExtensions
{
    /// <summary>
    /// Radians to Degrees
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double ToDegrees(this double x) => x * 57.29577951308232;

    /// <summary>
    /// Degrees to Radians
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double ToRadians(this double x) => x * 0.017453292519943295;

    /// <summary>
    /// Convert to int with half adjust
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int AsInt(this double x) => (int)(x < 0.0f ? x - 0.5f : x + 0.5f);

    /// <summary>
    /// Convert to int with ceiling
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int AsIntCeiling(this double x) => (int)System.Math.Ceiling(x);

    /// <summary>
    /// Convert to int with floor
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int AsIntFloor(this double x) => (int)System.Math.Floor(x);

    /// <summary>
    /// Returns true if parameters are considered to be approximately equal, otherwise returns false.
    /// </summary>
    /// <param name="value1">The first value.</param>
    /// <param name="value2">The second value.</param>
    /// <returns>true if parameters are considered to be approximately equal, otherwise returns false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsClose(this double value1, double value2)
    {
        // If they're equal, bail out.
        if (value1 == value2)
            return true;

        // The tolerance is 2^-53 times the magnitudes plus 10, which gives an absolute floor of
        // about 1.1e-15 near zero. For example, 1.0 and 1.0 + 1e-15 give a tolerance of 12 *
        // 1.11e-16 ≈ 1.33e-15, so they count as close.
        var epsilon = (Math.Abs(value1) + Math.Abs(value2) + 10.0) * 1.1102230246251568e-16;
        // The difference is taken after the tolerance so that both are based on the original
        // operands.
        var n = value1 - value2;
        // Both bounds are strict, and any NaN operand makes the result false.
        return -epsilon < n && epsilon > n;
    }

    /// <summary>
    /// Check for precision problems in sensitive locations. 
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsClose(this double value1, double value2, double slop) => (Math.Abs(value1 - value2) <= slop);

    /// <summary>
    /// Returns the absolute value of a double number.
    /// </summary>
    /// <param name="value">A number that is greater than or equal to MinValue, but less than or equal to MaxValue.</param>
    /// <returns>A double number, x, such that 0 ≤ x ≤MaxValue.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double Abs(this double value) => Math.Abs(value);

    /// <summary>
    /// Max.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double Max(this double value, double d) => Math.Max(value, d);

    /// <summary>
    /// Min.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double Min(this double value, double d) => Math.Min(value, d);

    /// <summary>
    /// Clamp
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double Clamp(this double value, double min, double max) => value < min ? min : value > max ? max : value;

    /// <summary>
    /// Saturate
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static double Saturate(this double value) => value < 0.0 ? 0.0 : value > 1.0 ? 1.0 : value;

    /// <summary>
    /// IsZero
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsZero(this double value) => value.IsClose(0.0);

    /// <summary>
    /// Returns true if value is considered to be approximately zero, otherwise returns false.
    /// </summary>
    /// <param name="value">The value to be tested.</param>
    /// <returns>true if value is considered to be approximately zero, otherwise returns false.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsNearlyZero(this double value) => value.IsClose(0.0);

    /// <summary>
    /// IsOne
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsOne(this double value) => value.IsClose(1.0);

    /// <summary>
    /// Test if the value is a multiple of another within a certain range
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsMultipleOf(this double value, double multipleValue)
    {
        // Dividing turns the test into "is the ratio near an integer". For example, 0.3 / 0.1 =
        // 2.9999999999999996, which rounds to 3 within a tolerance of about 1.8e-15, so the result
        // is true. A zero divisor with a nonzero value gives an infinite ratio that equals its own
        // rounding, so the result is true. When both are zero the ratio is NaN, so the result is
        // false.
        var ratio = value / multipleValue;
        // Rounding uses the default midpoint-to-even rule. A ratio of exactly x.5 is never close
        // to its rounding, so it is rejected either way.
        return Math.Round(ratio).IsClose(ratio);
    }

    /// <summary>
    /// Greater Than With Double Epsilon tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool GreaterThan(this double value1, double value2) => value1 > value2 && !value1.IsClose(value2);

    /// <summary>
    /// Less Than With Double Epsilon tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool LessThan(this double value1, double value2) => value1 < value2 && !value1.IsClose(value2);

    /// <summary>
    /// Greater Than Or Close With Double Epsilon tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool GreaterThanOrClose(this double value1, double value2) => !(value1 <= value2) || value1.IsClose(value2);

    /// <summary>
    /// Less Than Or Close With Double Epsilon tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool LessThanOrClose(this double value1, double value2) => !(value1 >= value2) || value1.IsClose(value2);

    /// <summary>
    /// Greater Than With tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool GreaterThan(this double value1, double value2, double slop) => value1 > value2 && !value1.IsClose(value2, slop);

    /// <summary>
    /// Less Than With tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool LessThan(this double value1, double value2, double slop) => value1 < value2 && !value1.IsClose(value2, slop);

    /// <summary>
    /// Greater Than Or Close With tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool GreaterThanOrClose(this double value1, double value2, double slop) => !(value1 <= value2) || value1.IsClose(value2, slop);

    /// <summary>
    /// Less Than Or Close With tolerance
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool LessThanOrClose(this double value1, double value2, double slop) => !(value1 >= value2) || value1.IsClose(value2, slop);
}
