using System;
using System.Numerics;
using System.Windows;
using System.Windows.Media;
using SolneVo.Mathematics.Collision;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Describes the radial filter model.
    /// Important explanation: all width/height length are defined as "half-length", which means the radius.
    /// </summary>
    public class RadialFilterModel : AdjustmentsLayerModel
    {
        Point _center;
        double _radiusX, _radiusY, _angle, _feather;
        bool _isSmooth;
        Rect _boundingBox;

        /// <summary>
        /// Detects whether the bounding box of the radial filter intersects with the specified rectangle.
        /// </summary>
        /// <param name="bounds">The bounds to check.</param>
        /// <returns>True if the bounding box intersects with the specified rectangle, false otherwise.</returns>
        public bool IntersectsWith(Rect bounds)
        {
            // An inverted mask affects everything outside the ellipse, so any area may be touched
            // and the box test only applies when not inverted.
            if( !InvertMask )
                return BoundingBox.IntersectsWith(bounds);
            else
                return true;
        }

        /// <summary>
        /// Gets the corners of the radial filter rectangle in interior coordinate system.
        /// </summary>
        /// <returns>An array containing the four corners.</returns>
        public Point[] GetCorners()
        {
            Point[] points = new Point[]
            {
                new Point(_center.X - _radiusX, _center.Y - _radiusY),
                new Point(_center.X + _radiusX, _center.Y - _radiusY),
                new Point(_center.X + _radiusX, _center.Y + _radiusY),
                new Point(_center.X - _radiusX, _center.Y + _radiusY)
            };
            // RotateAt takes degrees, the same unit RotateTransform uses in BoundingBox, and turns
            // about the center so the corners stay around it.
            Matrix matrix = Matrix.Identity;
            matrix.RotateAt(_angle, _center.X, _center.Y);
            // Transforms the array in place, so the rotated corners are what gets returned.
            matrix.Transform(points);
            return points;
        }

        /// <summary>
        /// Gets the radius X at which the feathering starts.
        /// </summary>
        public double FalloffStart
        {
            get
            {
                // For the default feather of 0.5, x = 0.5 and the start is -0.1625 + 0.825 =
                // 0.6625.
                double x = 1.0 - _feather;
                return -0.65 * x * x + 1.65 * x;
            }
        }

        /// <summary>
        /// Gets the radius X at which the feathering end, when centered on origin, the ellipse is radius X = [-1, 1].
        /// The point where the feathering ends is the point where the function evaluates to zero.
        /// This model has no hard edges, hard edges is defined by the feather.
        /// </summary>
        public double FalloffEnd
        {
            // For feather 0.5 this gives 1.325, so FalloffLength is 1.325 - 0.6625 = 0.6625.
            get { return 1.0 + 0.65 * Feather; }
        }

        /// <summary>
        /// Gets the distance where falloff occurs from the point is zero to the point is one.
        /// </summary>
        public double FalloffLength
        {
            get { return FalloffEnd - FalloffStart; }
        }

        /// <summary>
        /// Classifies the area with two circles: the largest radius scaled by FalloffEnd encloses
        /// the whole falloff, and the smallest radius scaled by FalloffStart lies inside the
        /// full-strength core.
        /// </summary>
        public ContainmentType Contains(Int32Rect bounds)
        {
            Rect rect = bounds.AsRect();
            var center = _center.AsVector2();
            var boundingRect = new BoundingRect(rect.Center().AsVector2(), rect.Extents().AsVector2());
            // Entirely outside the outer circle, the area gets no effect; when inverted it gets
            // the full effect.
            if (new BoundingCircle(center, (float)(Math.Max(RadiusX, RadiusY) * FalloffEnd)).Intersects(boundingRect) == false)
                return InvertMask ? ContainmentType.Contains : ContainmentType.Disjoint;
            // Anything not wholly inside the inner circle may see partial strength, so it is
            // reported as intersecting.
            if (new BoundingCircle(center, (float)(Math.Min(RadiusX, RadiusY) * FalloffStart)).Contains(boundingRect) != ContainmentType.Contains)
                    return ContainmentType.Intersects;
            return InvertMask ? ContainmentType.Disjoint : ContainmentType.Contains;
        }

        /// <summary>
        /// Gets the bounding box of the radial filter.
        /// </summary>
        public Rect BoundingBox
        {
            get
            {
                // Rect.Empty has a width of negative infinity, so this marks the box as not yet
                // computed and caches it on first use.
                if (_boundingBox.Width == double.NegativeInfinity)
                {
                    // Uses the same factor as FalloffEnd so the box encloses the whole feathered
                    // edge.
                    double factor = 1.0 + 0.65 * Feather;
                    double halfWidth = _radiusX * factor;
                    double halfHeight = _radiusY * factor;
                    Rect rect = new Rect(_center.X - halfWidth, _center.Y - halfHeight, 2.0 * halfWidth, 2.0 * halfHeight);
                    _boundingBox = new RotateTransform(_angle, _center.X, _center.Y).TransformBounds(rect);
                }
                return _boundingBox;
            }
        }

        /// <summary>
        /// Instantiates the model.
        /// </summary>
        /// <param name="center">The position of the center.</param>
        /// <param name="radiusX">The length in the X axis.</param>
        /// <param name="radiusY">The length in the Y axis.</param>
        public RadialFilterModel(Point center, double radiusX, double radiusY)
        {
            // defaults
            _feather = 0.5;
            // Rect.Empty leaves BoundingBox to be computed on first access.
            _boundingBox = Rect.Empty;

            // parameters
            _center = center;
            _radiusX = radiusX;
            _radiusY = radiusY;
        }

        /// <summary>
        /// Gets or sets the center of the radial filter.
        /// </summary>
        public Point Center { get { return _center; } set { _center = value; _boundingBox = Rect.Empty; } }
        
        /// <summary>
        /// Gets or sets the length of the filter in the X axis.
        /// </summary>
        public double RadiusX { get { return _radiusX; } set { _radiusX = value; _boundingBox = Rect.Empty; } }
        
        /// <summary>
        /// Gets or sets the length of the filter in the Y axis.
        /// </summary>
        public double RadiusY { get { return _radiusY; } set { _radiusY = value; _boundingBox = Rect.Empty; } }
        
        /// <summary>
        /// Gets or sets the angle of rotation of the radial filter.
        /// </summary>
        public double Angle { get { return _angle; } set { _angle = value; _boundingBox = Rect.Empty; } }
        
        /// <summary>
        /// Gets or sets the feathering of the radial filter.
        /// </summary>
        public double Feather { get { return _feather; } set { _feather = value; _boundingBox = Rect.Empty; } }
        
        /// <summary>
        /// Gets or sets the smoothing of the radial filter.
        /// </summary>
        public bool IsSmooth { get { return _isSmooth; } set { _isSmooth = value; } }

        /// <summary>
        /// Evaluates the pixel at the specified coordinate.
        /// </summary>
        /// <param name="point">The coordinates of the pixel to evaluate.</param>
        /// <returns>A scalar value between 0 and 1.</returns>
        public double Evaluate(Point point)
        {
            // Turns the point into the ellipse's own frame so the radii can be applied along its
            // axes.
            var vec = ((point - _center).Rotated(-_angle));
            double x = vec.X / RadiusX;
            double y = vec.Y / RadiusY;
            double distance = Math.Sqrt(x * x + y * y);
            double feather = 1.0 - _feather;
            // Full strength up to 1 - feather, then linear to zero at distance 1; with feather
            // 0.5, a distance of 0.75 gives 0.5.
            double value = distance <= feather ? 1.0 : distance >= 1.0 ? 0.0 : 1.0 - ((distance - feather) / _feather);
            return _invertMask ? 1.0 - value : value;
        }
    }
}
