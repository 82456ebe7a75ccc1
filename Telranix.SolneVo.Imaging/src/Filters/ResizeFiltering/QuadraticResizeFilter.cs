/*
 * Gives a piecewise-quadratic weight over |x| below 1.5 whose peak is set by Radius, while the
 * sampling span stays at 1.5.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class QuadraticResizeFilter : ResizeFilterBase
    {
        private float radius;

        public QuadraticResizeFilter(float radiusProperty)
        {
            radius = radiusProperty;
        }

        public override double GetValue(double x)
        {
            double xx;

            if (x < 0)
            {
                x = -x;
            }

            if (x < 1.5)
            {
                xx = x * x;

                // Both pieces equal 0.5 at x = 0.5 for any Radius, and the centre value is
                // 0.5(Radius + 1), for example 1 when Radius = 1.
                if (x <= 0.5)
                {
                    return (-2 * Radius * xx) + (0.5 * (Radius + 1));
                }

                return (Radius * xx) + (((-2 * Radius) - 0.5) * x) + (0.75 * (Radius + 1));
            }

            return 0;
        }

        /// <summary>
        /// Fixed at 1.5 whatever Radius is, matching the cut-off in GetValue.
        /// </summary>
        public override double DefaultRadius
        {
            get
            {
                return 1.5;
            }
        }

        public double Radius
        {
            get
            {
                return radius;
            }

            set
            {
                radius = (float)value;
            }
        }
    }
}
