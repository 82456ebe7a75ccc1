/*
 * Describes one clone spot: where it is drawn (Center), where pixels come from (Source), its
 * radius, feather, opacity and clone mode, and optional stroke points given relative to Center.
 * The constructor works out Offset, DestRect and SourceRect once from these values. Changing
 * Radius, Feather, Center, Source or Points through the setters afterwards does not recompute
 * them.
 */
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class DustModel
    {
        private double _opacity;
        private Point _center;
        private Point _source;
        private double _radius;
        private double _feather;
        /// <summary>
        /// Pixel area read at the source; it has the same shape as DestRect but is shifted by
        /// Source instead of Center.
        /// </summary>
        private Int32Rect _sourceRect;
        private Int32Rect _destRect;

        /// <summary>
        /// Moves stroke points into the local coordinates of a mask whose corner is ActualRadius
        /// beyond the stroke's bounding box; it is only set for strokes and stays (0,0) for a
        /// single point.
        /// </summary>
        private Point _offset;

        private double _lambda;
        private double _sigma;

        private Point[] _points;

        private CloneMode _mode;

        public Int32Rect SourceRect
        {
            get
            {
                return this._sourceRect;
            }

            set
            {
                this._sourceRect = value;
            }
        }

        public Int32Rect DestRect
        {
            get
            {
                return this._destRect;
            }

            set
            {
                this._destRect = value;
            }
        }

        public DustModel(CloneMode mode, Point center, Point[] points, double radius, Point source, double opacity, double feather)
        {
            // Default values for Lambda and SigmaColor.
            this._lambda=30;
            this._sigma=0.03;
            this.Mode = mode;
            // These three modes have their feather forced to 0, which makes Hardness 1 and
            // ActualRadius equal to Radius.
            if (mode == CloneMode.NormalClone || mode == CloneMode.MixedClone || mode == CloneMode.MonochromeTransfer)
            {
                feather=0;
            }
            this._opacity = opacity;
            this._center = center;
            this._radius = radius;
            this._source = source;
            this._feather = feather;
            // The caller's array is kept by reference, so later changes to it show through Points.
            this.Points=points;
            var actualRadius = ActualRadius;
            if (!IsIsolatedPoint)
            {
                // Finds the stroke's bounding box; the else-if is enough because a value below the
                // current minimum cannot also be above the maximum.
                double minX = points[0].X, maxX = minX;
                double minY = points[0].Y, maxY = minY;
                for (int i = 1; i < points.Length; i++)
                {
                    if (points[i].X < minX) minX = points[i].X;
                    else if (points[i].X > maxX) maxX = points[i].X;
                    if (points[i].Y < minY) minY = points[i].Y;
                    else if (points[i].Y > maxY) maxY = points[i].Y;
                }
                // Example: points (2,3) and (8,5), radius 4, feather 0.5 give ActualRadius
                // 4+4*0.65*0.5 = 5.3, so Offset is (3.3, 2.3).
                this.Offset = new Point(-minX + actualRadius, -minY + actualRadius);

                // The same bounding box, grown by ActualRadius, is placed at Center to give
                // DestRect and at Source to give SourceRect; in the example above the box becomes
                // (-3.3,-2.3) to (13.3,10.3) before being moved.
                var destRect = new Rect(new Point(minX, minY), new Point(maxX, maxY));
                destRect.Inflate(actualRadius, actualRadius);
                var sourceRect = destRect;
                destRect.Offset(this._center.X, this._center.Y);
                sourceRect.Offset(this._source.X, this._source.Y);
                this.DestRect = destRect.AsInt32RectRoundOut();
                this.SourceRect = sourceRect.AsInt32RectRoundOut();
            }
            else
            {
                // A single point uses a square of side 2*ActualRadius centred on the origin, moved
                // by the whole-number parts of Center and Source.
                var rect = new Rect(-actualRadius, -actualRadius, 2 * actualRadius, 2 * actualRadius);
                this.DestRect = rect.AsInt32RectRoundOut().Offset((int)center.X, (int)center.Y);
                this.SourceRect = rect.AsInt32RectRoundOut().Offset((int)source.X, (int)source.Y);
            }
        }

        public Point Offset
        {
            get
            {
                return this._offset;
            }

            set
            {
                this._offset = value;
            }
        }

        public bool IsIsolatedPoint
        {
            // A null or empty array, or one with a single point, counts as a single point, so the
            // stroke branch of the constructor only runs with two or more points.
            get { return Points == null || Points.Length <= 1; }
        }

        public double Lambda
        {
            get { return this._lambda; }
            set { this._lambda = value; }
        }

        public double SigmaColor
        {
            get { return this._sigma; }
            set { this._sigma = value; }
        }

        public Point[] Points
        {
            get { return this._points; }
            set { this._points = value; }
        }

        public double Hardness
        {
            get { return 1.0 - Feather; }
        }

        public double BrushSize
        {
            get { return Radius * 2.0; }
        }

        public double ActualRadius
        {
            get
            {
                // Grows the radius by up to 65 percent as Feather goes towards 1; radius 10 with
                // feather 1 gives 16.5.
                return Radius +  Radius * 0.65 * (1.0 - Hardness);
            }
        }

        public double ActualSize
        {
            get
            {
                // Always twice ActualRadius.
                return (BrushSize + BrushSize * 0.65 * (1.0 - Hardness));
            }
        }

        public Point Center
        {
            get
            {
                return this._center;
            }
            set
            {
                this._center = value;
            }
        }

        public Point Source
        {
            get
            {
                return this._source;
            }
            set
            {
                this._source = value;
            }
        }

        public double Radius
        {
            get
            {
                return this._radius;
            }
            set
            {
                this._radius = value;
            }
        }

        public double Opacity
        {
            get
            {
                return this._opacity;
            }
            set
            {
                this._opacity = value;
            }
        }

        public double Feather
        {
            get
            {
                return this._feather;
            }
            set
            {
                this._feather = value;
            }
        }

        public CloneMode Mode
        {
            get
            {
                return this._mode;
            }
            set
            {
                this._mode = value;
            }
        }
    }
}
