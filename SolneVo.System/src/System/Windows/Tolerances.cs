/*
 * Shared distance tolerances; the squared one, 1E-20, lets squared lengths be tested without a
 * square root.
 */
#pragma warning disable 1591
namespace System.Windows
{
    public static class Tolerances
    {
        public static readonly double DistanceTolerance = 1E-10;
        public static readonly double SquaredDistanceTolerance = Tolerances.DistanceTolerance * Tolerances.DistanceTolerance;
    }
}
#pragma warning restore 1591
