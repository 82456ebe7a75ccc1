/*
 * Supplies a symmetric cubic weight curve in three pieces that reaches |x| = 3 and has a negative
 * lobe followed by a small positive one.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class CubicConvolutionResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            double xx = x * x;

            if (x <= 1)
            {
                return (4.0 / 3.0) * xx * x - (7.0 / 3.0) * xx + 1;
            }

            // Each piece meets its neighbour at 0 at x = 1, 2 and 3. For example, x = 1.5 gives
            // about -0.094 and x = 2.5 gives about 0.010.
            if (x <= 2)
            {
                return (-7.0 / 12.0) * xx * x + 3 * xx - (59.0 / 12.0) * x + 2.5;
            }

            if (x <= 3)
            {
                return (1.0 / 12.0) * xx * x - (2.0 / 3.0) * xx + (7.0 / 4.0) * x - 1.5;
            }

            return 0;
        }

        public override double DefaultRadius
        {
            get
            {
                return 3;
            }
        }

        public CubicConvolutionResizeFilter()
        {
            // Empty
        }
    }
}
