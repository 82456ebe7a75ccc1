/*
 * Gives a smooth cubic falloff from 1 at x = 0 to 0 at |x| = 1.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class HermiteResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            if (x < 1)
            {
                // This is the nested form of 2x*x*x - 3x*x + 1, so x = 0.5 gives 0.5.
                return ((2 * x - 3) * x * x + 1);
            }

            return 0;
        }

        public override double DefaultRadius
        {
            get
            {
                return 1;
            }
        }

        public HermiteResizeFilter()
        {
            // Empty
        }
    }
}
