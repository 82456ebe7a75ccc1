/*
 * Gives a mask value for a point from its straight-line distance to the center. The value is 0
 * inside the inner circle, 1 at or beyond the radius and a linear ramp in between.
 */
using System.Windows;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.ChainedOperations
{
    public sealed class RadialTiltShiftMask : MaskEvaluator
    {
        Point mCenter;

        double mRadius;
        double mInvWidth;

        double mInvK;

        public RadialTiltShiftMask(Point center, double radius, double feather)
        {
            mCenter = center;

            mRadius = radius;

            // Example: radius 100 and feather 0.25 give an inner radius of 75 and a ramp over 25
            // pixels, so a distance of 90 gives 0.6.
            mInvWidth = radius * (1 - feather);

            mInvK = 1.0 / (mRadius - mInvWidth);
        }

        public override float Evaluate(double x, double y)
        {
            double distance = mCenter.Distance(new Point(x, y));

            if (distance >= mRadius)
            {
                return 1.0F;
            }
            else if (distance <= mInvWidth)
            {
                return 0.0F;
            }
            else
            {
                return (float)((distance - mInvWidth) * mInvK);
            }
        }
    }
}
