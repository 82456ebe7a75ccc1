/*
 * Supplies a two-piece cubic weight curve over |x| below 2 whose shape is set by the B and C
 * coefficients.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class MitchellResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Stored as floats, so the double B and C setters round their values.
        /// </summary>
        private float b;
        private float c;

        public MitchellResizeFilter(float bProperty, float cProperty)
        {
            b = bProperty;
            c = cProperty;
        }

        public override double GetValue(double x)
        {
            double xx = x * x;

            if (x < 0)
            {
                x = -x;
            }

            if (x < 1)
            {
                // At x = 0 this is (6 - 2B)/6, about 0.889 for B = C = 1/3, and both pieces give
                // B/6 at x = 1.
                return (((12 - 9 * B - 6 * C) * x * xx) + ((-18 + 12 * B + 6 * C) * xx) + (6 - 2 * B)) / 6;
            }

            if (x < 2)
            {
                // Every coefficient cancels at x = 2, so the curve reaches 0 there whatever B and
                // C are.
                return (((-B - 6 * C) * x * xx) + ((6 * B + 30 * C) * xx) + ((-12 * B - 48 * C) * x) + (8 * B + 24 * C)) / 6;
            }

            return 0;
        }

        public double B
        {
            get
            {
                return b;
            }

            set
            {
                b = (float)value;
            }
        }

        public double C
        {
            get
            {
                return c;
            }

            set
            {
                c = (float)value;
            }
        }

        public override double DefaultRadius
        {
            get
            {
                return 2;
            }
        }
    }
}
