/*
 * Gives a raised-cosine weight on |x| up to 1, for example 1 at x = 0, 0.5 at x = 0.5 and 0 at x =
 * 1 or x = -1.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class CosineResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            return ((x >= -1) && (x <= 1)) ? (System.Math.Cos(System.Math.PI * x) + 1) / 2 : 0;
        }

        public override double DefaultRadius
        {
            get
            {
                return 1;
            }
        }

        public CosineResizeFilter()
        {
            // Empty
        }
    }
}
