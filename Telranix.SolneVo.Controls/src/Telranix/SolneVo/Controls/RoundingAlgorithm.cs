namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// How a number rounder rounds a value to its increment.
    /// </summary>
    public enum RoundingAlgorithm
    {
        None = 0,
        RoundDown = 1,
        RoundUp = 2,
        RoundTowardsZero = 3,
        RoundAwayFromZero = 4,
        RoundHalfDown = 5,
        RoundHalfUp = 6,
        RoundHalfTowardsZero = 7,
        RoundHalfAwayFromZero = 8,
        RoundHalfToEven = 9,
        RoundHalfToOdd = 10,
    }
}
