/*
 * Weights samples by Sinc, tapered by a window built from the BesselIO series, over |x| below 3.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class KaiserResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Adds the squares of (a/2)^k / k! to 1 until a new term is at most 1e-16 of the sum, so a
        /// = 0 returns 1 after one pass.
        /// </summary>
        private static double BesselIO(double a)
        {
            const double epsilon = 1.0E-16;

            double xh = 0.5 * a;
            double sum = 1.0;
            double pow = 1.0;
            int k = 0;
            double ds = 1.0;

            while (ds > (sum * epsilon))
            {
                k++;
                pow *= xh / k;
                ds = pow * pow;
                sum += ds;
            }

            return sum;
        }

        /// <summary>
        /// Computed once at type load and shared by all instances.
        /// </summary>
        private static readonly double alpha = System.Math.Exp(System.Math.Log((2.554301 * 4.353369)) * 0.4) + 1.5014944;

        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            double radius = DefaultRadius;

            if (x < radius)
            {
                var t = x / radius;
                // The window is 1 at x = 0 and falls toward 1 / BesselIO(alpha) as x nears the
                // radius.
                return ResizeFilterBase.Clean(ResizeFilterBase.Sinc(x) * (KaiserResizeFilter.BesselIO(alpha * System.Math.Sqrt(1 - t * t)) / KaiserResizeFilter.BesselIO(alpha)));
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

        public KaiserResizeFilter()
        {
            // Empty
        }
    }
}
