/*
 * Rounds a double to a multiple of Increment. The value is divided by the increment in decimal
 * arithmetic, the quotient is made whole by the rule RoundingAlgorithm names, and the whole number
 * times the increment is returned as a double.
 */
using System;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Rounds a value to a multiple of <see cref="Increment"/> by the chosen <see cref="RoundingAlgorithm"/>.
    /// </summary>
    public class IncrementNumberRounder : INumberRounder
    {
        public double Increment { get; set; } = 1.0;

        public RoundingAlgorithm RoundingAlgorithm { get; set; } = RoundingAlgorithm.RoundHalfUp;

        public double RoundDouble(double value)
        {
            // Works in decimal so that increments like 0.01 divide exactly; values outside the
            // decimal range are returned as they are.
            if (RoundingAlgorithm == RoundingAlgorithm.None || double.IsNaN(value) || double.IsInfinity(value)
                || Math.Abs(value) >= 1e27 || Increment <= 0)
            {
                // RoundingAlgorithm None, NaN, infinities, magnitudes of 1e27 or more and a
                // non-positive increment all return the input unchanged.
                return value;
            }
            decimal increment = (decimal)Increment;
            // Example: 2.37 with increment 0.05 gives q = 47.4; RoundHalfUp makes it 47, and 47 *
            // 0.05 returns 2.35.
            decimal q = (decimal)value / increment;
            decimal r;
            switch (RoundingAlgorithm)
            {
                case RoundingAlgorithm.RoundDown:
                    r = Math.Floor(q);
                    break;
                case RoundingAlgorithm.RoundUp:
                    r = Math.Ceiling(q);
                    break;
                case RoundingAlgorithm.RoundTowardsZero:
                    r = Math.Truncate(q);
                    break;
                case RoundingAlgorithm.RoundAwayFromZero:
                    r = q < 0 ? Math.Floor(q) : Math.Ceiling(q);
                    break;
                case RoundingAlgorithm.RoundHalfDown:
                    // Halves go down: q = 2.5 gives Ceiling(2.0) = 2, while 2.6 gives 3.
                    r = Math.Ceiling(q - 0.5m);
                    break;
                case RoundingAlgorithm.RoundHalfUp:
                    // Halves go toward positive infinity: 2.5 gives 3, and -2.5 gives Floor(-2.0)
                    // = -2.
                    r = Math.Floor(q + 0.5m);
                    break;
                case RoundingAlgorithm.RoundHalfTowardsZero:
                    // Negatives are mirrored so halves move toward zero: -2.5 gives -Ceiling(2.0)
                    // = -2.
                    r = q < 0 ? -Math.Ceiling(-q - 0.5m) : Math.Ceiling(q - 0.5m);
                    break;
                case RoundingAlgorithm.RoundHalfAwayFromZero:
                    r = Math.Round(q, MidpointRounding.AwayFromZero);
                    break;
                case RoundingAlgorithm.RoundHalfToEven:
                    r = Math.Round(q, MidpointRounding.ToEven);
                    break;
                case RoundingAlgorithm.RoundHalfToOdd:
                    // Adds one to the floor above a half, or at exactly a half when the floor is
                    // even: 2.5 gives 3, 3.5 stays 3, -2.5 stays -3.
                    r = Math.Floor(q);
                    decimal fraction = q - r;
                    if (fraction > 0.5m || (fraction == 0.5m && r % 2 == 0))
                    {
                        r += 1;
                    }
                    break;
                default:
                    return value;
            }
            return (double)(r * increment);
        }
    }
}
