/*
 * Supplies a symmetric piecewise-quadratic weight curve for ResizeFilterBase.Resize that is
 * nonzero for |x| below 1.5.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class BellResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            if (x < 0.5)
            {
                return 0.75 - (x * x);
            }

            // Shifting by 1.5 makes the value fall to 0 at |x| = 1.5, and at |x| = 0.5 both pieces
            // give 0.5.
            if (x < 1.5)
            {
                x -= 1.5;
                return 0.5 * x * x;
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

        public BellResizeFilter()
        {
            // Empty
        }
    }
}
