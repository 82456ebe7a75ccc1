/*
 * Supplies a piecewise-cubic weight curve for ResizeFilterBase.Resize that is symmetric about zero
 * and nonzero only for |x| below 2.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class BSplineResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            // The two pieces meet at x = 1 with value 1/6, and the peak at x = 0 is 2/3.
            if (x < 1)
            {
                double tt = x * x;
                return (0.5 * tt * x) - tt + (2.0 / 3.0);
            }

            if (x < 2)
            {
                x = 2 - x;
                return (1.0 / 6.0) * x * x * x;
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

        public BSplineResizeFilter()
        {
            // Empty
        }
    }
}
