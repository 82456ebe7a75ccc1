/*
 * Gives the same piecewise-quadratic values as BellResizeFilter, written in expanded form, over
 * |x| up to 1.5.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class QuadraticBSplineResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            if (x <= 0.5)
            {
                return (-x * x) + 0.75;
            }

            if (x <= 1.5)
            {
                // This is the expanded form of 0.5(x - 1.5) squared. Both pieces give 0.5 at x =
                // 0.5, and this one reaches 0 at x = 1.5.
                return (0.5 * x * x) - (1.5 * x) + 1.125;
            }

            return 0;
        }

        public override double DefaultRadius
        {
            get
            {
                return 1.5;
            }
        }

        public QuadraticBSplineResizeFilter()
        {
            // Empty
        }
    }
}
