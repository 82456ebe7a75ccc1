/*
 * Computes the same piecewise cubic as BSplineResizeFilter, with support |x| below 2, but uses
 * Math.Pow for the outer piece.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class CubicBSplineResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            if (x < 1)
            {
                double tt = x * x;
                return (0.5 * tt * x) - tt + (2.0 / 3.0);
            }

            if (x < 2)
            {
                // For example, x = 1.5 gives 0.5 cubed over 6, about 0.0208, and the value reaches
                // 0 at x = 2.
                return System.Math.Pow(2 - x, 3) / 6;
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

        public CubicBSplineResizeFilter()
        {
            // Empty
        }
    }
}
