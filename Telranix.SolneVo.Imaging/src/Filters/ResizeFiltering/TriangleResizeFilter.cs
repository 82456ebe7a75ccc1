/*
 * Gives a linear falloff from 1 at x = 0 to 0 at |x| = 1, so each neighbour is blended by its
 * closeness.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class TriangleResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            if (x < 1)
            {
                return (1 - x);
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

        public TriangleResizeFilter()
        {
            // Empty
        }
    }
}
