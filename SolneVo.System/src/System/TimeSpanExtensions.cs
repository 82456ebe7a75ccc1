namespace System;

#nullable disable

/// <summary>
/// Helper methods for TimeSpan operations
/// </summary>
public static class TimeSpanExtensions
{
    /// <summary>
    /// Lerp
    /// </summary>
    public static TimeSpan Lerp(this TimeSpan a, TimeSpan b, double s) => TimeSpan.FromSeconds(a.TotalSeconds + (b - a).TotalSeconds * s);

    /// <summary>
    /// Clamp using system min/max.
    /// </summary>
    public static TimeSpan Clamp(this TimeSpan t, TimeSpan min, TimeSpan max) => t < min ? min : t > max ? max : t;

    /// <summary>
    /// Scale the value given by s factor
    /// </summary>
    public static TimeSpan Scale(this TimeSpan t, double s) => TimeSpan.FromSeconds(t.TotalSeconds * s);

    /// <summary>
    /// Snap to a rate period
    /// </summary>
    public static TimeSpan Snap(this TimeSpan t, double rate) => TimeSpan.FromSeconds((long)((t.TotalSeconds / rate) + 0.5) * rate);
}
