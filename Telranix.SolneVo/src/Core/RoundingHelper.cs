using System;
using System.Windows;

namespace Telranix.Core;

/// <summary>
/// Rounds the values a drag computes before they are stored, so the saved lengths, positions,
/// scales and angles carry no floating-point noise. Lengths and angles keep 3 decimals, scales
/// and positions 4 (positions are also used for relative origins in 0..1).
/// </summary>
public static class RoundingHelper
{
    private const int LengthDecimals = 3;
    private const int AngleDecimals = 3;
    private const int ScaleDecimals = 4;
    private const int PositionDecimals = 4;

    public static double RoundLength(double length)
    {
        return Math.Round(length, LengthDecimals);
    }

    public static double RoundAngle(double angle)
    {
        return Math.Round(angle, AngleDecimals);
    }

    public static double RoundScale(double scale)
    {
        return Math.Round(scale, ScaleDecimals);
    }

    public static Point RoundPosition(Point position)
    {
        return new Point(Math.Round(position.X, PositionDecimals), Math.Round(position.Y, PositionDecimals));
    }
}
