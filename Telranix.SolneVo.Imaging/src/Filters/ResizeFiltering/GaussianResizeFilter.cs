/*
 * Weights samples by exp(-2x*x) times the square root of 1/pi, tapered by BlackmanExactWindow,
 * over |x| below 1.25.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class GaussianResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// This is computed once for the type. The peak at x = 0 is about 0.564, which is fine
        /// because Resize divides every weighted sum by the total weight.
        /// </summary>
        private static readonly double Sqrt_PI_Inverse = System.Math.Sqrt(1.0 / System.Math.PI);

        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            double radius = DefaultRadius;

            if (x < radius)
            {
                return ResizeFilterBase.Clean(System.Math.Exp(-2 * x * x) * Sqrt_PI_Inverse * ResizeFilterBase.BlackmanExactWindow(x / radius));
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
                return 1.25;
            }
        }

        public GaussianResizeFilter()
        {
            // Empty
        }
    }
}
