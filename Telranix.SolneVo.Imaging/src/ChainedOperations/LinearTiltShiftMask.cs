/*
 * Gives a mask value for a point from how far it lies from the center of the start–end segment,
 * measured along that segment's direction. The value is 0 inside a central band, 1 beyond the
 * segment ends and a linear ramp in between.
 */
using System;
using System.Windows;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.ChainedOperations
{
    public sealed class LinearTiltShiftMask : MaskEvaluator
    {
        internal Point P1;
        internal Point P2;

        internal double Input;

        internal Point Center;

        internal double Distance;
        internal double InvWidth;

        internal double InvK;

        internal Vector AxisNormal;

        public LinearTiltShiftMask(Point startPoint, Point endPoint, double midPoint)
        {
            P1 = startPoint;
            P2 = endPoint;

            Input = midPoint;

            Center = startPoint.Midpoint(endPoint);

            AxisNormal = (startPoint - Center);

            AxisNormal.Normalize();

            Distance = startPoint.Distance(Center);

            // Example: start (0,0), end (0,200), midPoint 0.5 gives Distance 100, InvWidth 50 and
            // InvK 1/50. For the point (0,175) the projection is 75, so Evaluate returns (75 - 50)
            // / 50 = 0.5.
            InvWidth = Distance * midPoint;

            InvK = 1.0 / (Distance - InvWidth);
        }

        public override float Evaluate(double x, double y)
        {
            Vector v = new Point(x, y) - Center;

            double v_nDistance = VectorExtensions.Dot(AxisNormal, v).Abs();

            if (v_nDistance >= Distance)
            {
                return 1.0F;
            }
            else if (v_nDistance <= InvWidth)
            {
                return 0.0F;
            }
            else
            {
                return (float)((v_nDistance - InvWidth) * InvK);
            }
        }
    }
}
