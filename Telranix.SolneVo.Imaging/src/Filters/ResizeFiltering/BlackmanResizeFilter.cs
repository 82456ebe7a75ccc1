/*
 * Weights samples with the base class Sinc, tapered by BlackmanExactWindow, over |x| below 3 for
 * ResizeFilterBase.Resize.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class BlackmanResizeFilter : ResizeFilterBase
    {
        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            // This matches DefaultRadius, so dividing x by it maps the support onto window input 0
            // to 1, and the window is 1.0 at the centre.
            const double radius = 3;

            if (x < radius)
            {
                return ResizeFilterBase.Clean(ResizeFilterBase.Sinc(x) * ResizeFilterBase.BlackmanExactWindow(x / radius));
            }
            else
            {
                return 0;
            }
        }

        public override double DefaultRadius
        {
            get
            {
                return 3;
            }
        }

        public BlackmanResizeFilter()
        {
            // Empty
        }
    }
}
