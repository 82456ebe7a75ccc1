/*
 * Moves image points radially about the image center by a polynomial in their normalized radius.
 * The base constructor fixes the center and two scales, and calls the subclass's Transform on a
 * corner while doing so. Radii are normalized so the corner lies at 1, and results are rescaled so
 * the corner lands back at its own distance from the center.
 */
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    public abstract class Distortion
    {
        protected Size _imageSize;

        protected Point _center;

        protected double _normScale;

        protected double _unnormScale;

        protected double _a;
        protected double _b;
        protected double _c;

        public Distortion(Size imageSize, double a, double b = 0.0, double c = 0.0)
        {
            _a = a;
            _b = b;
            _c = c;

            // define image center
            _imageSize = imageSize;
            _center = new Point(_imageSize.Width*0.5, _imageSize.Height*0.5);

            // define normalization and unnormalization scale coefficients
            double cornerDist = _center.Distance(new Point(0, 0));
            // Dividing by the center-to-corner distance puts every corner at radius 1. For a
            // 200x100 image the center is (100,50) and that distance is about 111.8.
            _normScale = 1.0 / cornerDist;
            // Transform reads this field, so it must be 1 while the corner is measured below. For
            // the same reason, the coefficients are assigned before this call.
            _unnormScale = 1.0;
            Point cornerNewLocation = Transform(new Point(0, 0));
            double cornerNewDist = _center.Distance(cornerNewLocation);
            // With Poly3 and a = 0.1, the corner's radius becomes 1.1, so this scale is 1/1.1 and
            // the corner maps back onto itself.
            _unnormScale = cornerDist/cornerNewDist;
        }

        public abstract Point Transform(Point point);
    }

    public class PtLensDistortion : Distortion
    {
        public PtLensDistortion(Size imageSize, double a, double b, double c)
            : base(imageSize, a, b, c) { }

        public override Point Transform(Point point)
        {
            Vector dir = point - _center;
            double srcRadius = dir.Length * _normScale;
            double srcRadius2 = srcRadius * srcRadius;
            double srcRadius3 = srcRadius2 * srcRadius;

            double dstRadius = srcRadius * (_a * srcRadius3 + _b * srcRadius2 + _c * srcRadius + 1.0);

            // At the exact center srcRadius is 0, so the center is returned directly since the
            // ratio would be NaN.
            if (srcRadius == 0.0)
                return _center;
            // Scales the offset from the center by dstRadius/srcRadius, then by the
            // unnormalization scale.
            return _center + dir * ((dstRadius / srcRadius) * _unnormScale);
        }
    }

    public class Poly3Distortion : Distortion
    {
        public Poly3Distortion(Size imageSize, double a)
            : base(imageSize, a) { }

        public override Point Transform(Point point)
        {
            Vector dir = point - _center;
            double srcRadius = dir.Length * _normScale;
            double srcRadius2 = srcRadius * srcRadius;

            // With a = 0 the ratio is 1 and the unnormalization scale is 1, so every point stays
            // in place.
            double dstRadius = srcRadius * (1.0 + _a * srcRadius2);
            if (srcRadius == 0.0)
                return _center;
            return _center + dir * ((dstRadius / srcRadius) * _unnormScale);
        }
    }
}
