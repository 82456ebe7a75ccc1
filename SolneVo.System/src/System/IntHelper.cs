using System.Numerics;
using System.Runtime.CompilerServices;

namespace System;

#nullable disable

/// <summary>
/// Helper methods for byte alignment
/// </summary>
public static class IntHelper
{
    /// <summary>
    /// Round up to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp2(this uint x) => (x + 1) & 0xFFFFFFFE;

    /// <summary>
    /// Round up to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp4(uint x) => (x + 3) & 0xFFFFFFFC;

    /// <summary>
    /// Round up to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp8(this uint x) => (x + 7) & 0xFFFFFFF8;

    /// <summary>
    /// Round up to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp16(this uint x) => (x + 15) & 0xFFFFFFF0;

    /// <summary>
    /// Round up to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp32(this uint x) => (x + 31) & 0xFFFFFFE0;

    /// <summary>
    /// Round up to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp64(this uint x) => (x + 63) & 0xFFFFFFC0;

    /// <summary>
    /// Round up to alignment boundary
    /// GDS works best when buffer sizes are multiples of 128
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp128(this uint x) => (x + 127) & 0xFFFFFF80;

    /// <summary>
    /// Round up to page size
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundUp4096(this uint x) => (x + 4095) & 0xFFFFF000;

    /// <summary>
    /// Round down to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundDown2(this uint x) => x & 0xFFFFFFFE;

    /// <summary>
    /// Round down to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundDown4(this uint x) => x & 0xFFFFFFFC;

    /// <summary>
    /// Round down to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundDown8(this uint x) => x & 0xFFFFFFF8;

    /// <summary>
    /// Round down to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundDown16(this uint x) => x & 0xFFFFFFF0;

    /// <summary>
    /// Round down to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundDown32(this uint x) => x & 0xFFFFFFE0;

    /// <summary>
    /// Round down to alignment boundary
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundDown64(this uint x) => x & 0xFFFFFFC0;

    /// <summary>
    /// Round down to alignment boundary
    /// GDS works best when buffer sizes are multiples of 128
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint RoundDown128(this uint x) => x & 0xFFFFFF80;

    /// <summary>
    /// Check for alignment
    /// Given bytes must be a power of 2
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsAligned(this int p, int bytes) => (p & (bytes - 1)) == 0;

    /// <summary>
    /// Check for alignment
    /// Given bytes must be a power of 2
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsAligned(this uint p, int bytes) => (p & (bytes - 1)) == 0;

    /// <summary>
    /// Check for alignment
    /// Given bytes must be a power of 2
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsAligned(this long p, int bytes) => (p & (bytes - 1)) == 0;

    /// <summary>
    /// Returns the absolute value of an integer number.
    /// </summary>
    /// <param name="value">A number that is greater than or equal to MinValue, but less than or equal to MaxValue.</param>
    /// <returns>An integer number, x, such that 0 ≤ x ≤MaxValue.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int Abs(this int value) => value < 0 ? -value : value;

    /// <summary>
    /// Check if number is a power of 2
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool IsPowerOfTwo(this int v) => v > 0 && ((v & (v - 1)) == 0);

    /// <summary>
    /// Find next power of 2
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int NextPowerOfTwo(this int v) => IsPowerOfTwo(v) ? v : (int)BitOperations.RoundUpToPowerOf2((uint)v);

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
    public static int Clamp(this int value, int min, int max) => value < min ? min : value > max ? max : value;

    /// <summary>
    /// Compares two integer numbers.
    /// </summary>
    /// <returns>Smaller of the two numbers</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int Min(this int value, int value2) => value >= value2 ? value2 : value;

    /// <summary>
    /// Compares two integer numbers.
    /// </summary>
    /// <returns>Bigger of the two numbers</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int Max(this int value, int value2) => value <= value2 ? value2 : value;
}
