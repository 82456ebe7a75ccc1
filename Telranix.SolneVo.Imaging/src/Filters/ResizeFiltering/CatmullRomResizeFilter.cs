/*
 * Supplies a symmetric piecewise-cubic weight curve with support |x| up to 2, equal to 1 at x = 0
 * and 0 at x = 1 and x = 2.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class CatmullRomResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            // Squaring before the sign flip does no harm because xx is the same for x and -x, and
            // the cubic terms then use the positive x.
            double xx = x * x;

            if (x < 0)
            {
                x = -x;
            }

            if (x <= 1)
            {
                return (1.5 * xx * x) - (2.5 * xx) + 1;
            }

            if (x <= 2)
            {
                return (-0.5 * xx * x) + (2.5 * xx) - (4 * x) + 2;
            }

            return 0;
        }

        public override double DefaultRadius
        {
            get
            {
                return 2;
            }
        }

        public CatmullRomResizeFilter()
        {
            // Empty
        }
    }
}
