/*
 * Gives weight 1 on the half-open range -0.5 to 0.5 and 0 elsewhere.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class BoxResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            // Because the range is half-open, a sample exactly 0.5 away counts on one side only.
            return ((x >= -0.5) && (x < 0.5)) ? 1 : 0;
        }

        public override double DefaultRadius
        {
            get
            {
                return 0.5;
            }
        }

        public BoxResizeFilter()
        {
            // Empty
        }
    }
}
