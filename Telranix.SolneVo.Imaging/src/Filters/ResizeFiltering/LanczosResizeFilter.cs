/*
 * Weights samples by Sinc(x) times Sinc(x / Radius) for |x| below Radius, with the radius set per
 * instance.
 */
namespace Telranix.SolneVo.Imaging.Filters.ResizeFiltering
{
    public sealed class LanczosResizeFilter : ResizeFilterBase
    {
        /// <summary>
        /// Held as a float, so the double Radius setter rounds the value. DefaultRadius returns it,
        /// so Resize widens its sampling span to match.
        /// </summary>
        private float radius;

        public LanczosResizeFilter(float radiusProperty)
        {
            radius = radiusProperty;
        }

        public override double GetValue(double x)
        {
            if (x < 0)
            {
                x = -x;
            }

            if (x < Radius)
            {
                // For example, with radius 3 and x = 1.5 this is about -0.212 times 0.637, or
                // about -0.135.
                return ResizeFilterBase.Clean(ResizeFilterBase.Sinc(x) * ResizeFilterBase.Sinc(x / Radius));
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
                return Radius;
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
