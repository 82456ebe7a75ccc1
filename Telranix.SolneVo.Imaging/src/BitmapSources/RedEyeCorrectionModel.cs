/*
 * Describes one eye region: centre, radii, rotation, feather, inversion, strength and darkening,
 * plus redness maxima. Evaluate gives a feathered weight from 0 to 1 for a point, and Bounds gives
 * the integer box enclosing the rotated ellipse. The maxima start at -1, are written together by
 * SetMax, and are read by IsInitialized under one lock.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public class RedEyeCorrectionModel
    {
        /// <summary>
        /// False until SetMax stores a non-negative dmax, because the constructor sets -1. Calling
        /// SetMax with a negative dmax leaves it false.
        /// </summary>
        public bool IsInitialized
        {
            get
            {
                lock (_sync)
                    return _maxRedness >= 0;
            }
        }
        
        /// <summary>
        /// Both values are written inside one lock, so IsInitialized never sees a half-finished
        /// update from this method.
        /// </summary>
        public void SetMax(float dmax, float lmax)
        {
            lock (_sync)
            {
                _maxRedness = dmax;
                _maxLRedness = lmax;
            }
        }

        #region properties

        public RedEyeCorrectionModel(Point center, double radius, double radiusX, double radiusY)
        {
            // The default feather of 0.5 makes the weight start falling at half the radius.
            _feather = 0.5;
            _maxRedness = -1;
            _maxLRedness = -1;
            _sync = new object();
            _center = center;
            _radius = radius;
            _radiusX = radiusX;
            _radiusY = radiusY;
        }

        #region Intensity

        public double Intensity
        {
            get { return _intensity;}
            set { _intensity = value;}
        }

        #endregion

        #region Darken

        public double Darken
        {
            get { return _darken;}
            set { _darken = value;}
        }

        #endregion

        #region Center

        public Point Center
        {
            get { return _center; }
            set { _center = value; }
        }

        #endregion

        #region Radius

        public double Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        #endregion

        #region RadiusX
        public double RadiusX
        {
            get { return _radiusX; }
            set { _radiusX = value; }
        }
        #endregion

        #region RadiusY
        public double RadiusY
        {
            get { return _radiusY; }
            set { _radiusY = value; }
        }
        #endregion

        #region Angle
        public double Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }
        #endregion

        #region Invert
        public bool InvertMask
        {
            get { return _mask; }
            set { _mask = value; }
        }
        #endregion
        
        #region Feather

        public double Feather
        {
            get { return _feather; }
            set { _feather = value; }
        }

        #endregion

        #region IsMasking

        public bool IsMasking
        {
            get { return _showmask;}
            set { _showmask = value;}
        }

        #endregion

        #endregion

        public double Evaluate(Point point)
        {
            Vector locVec = (point - _center).Rotated(-_angle);

            // Both axes are divided by Radius, so the falloff is circular in Radius. RadiusX and
            // RadiusY are used only by Bounds.
            double rX = locVec.X / Radius;
            double rY = locVec.Y / Radius;
            double r = Math.Sqrt(rX * rX + rY * rY);

            // With the default feather of 0.5, r1 is 0.5. A point at r = 0.75 gets 1 - (0.25 /
            // 0.5) = 0.5. With feather 0, r1 is 1 and every r is caught by one of the two
            // comparisons, so the division is never reached.
            double r1 = 1 - _feather;
            double weight = (r <= r1) ? 1.0 : 
                                     (r >= 1.0 ? 0.0 : 1 - (r - r1) / _feather);
            // InvertMask flips the weight: full inside becomes zero, and outside becomes one.
            return InvertMask ? 1 - weight : weight;
        }

        public Int32Rect Bounds
        {
            get
            {
                // The box is built around the unrotated ellipse from RadiusX and RadiusY.
                Rect bounds = new Rect(Center.X - RadiusX, Center.Y - RadiusY, 2 * RadiusX, 2 * RadiusY);

                Matrix transform = Matrix.Identity;
                transform.RotateAt(Angle, Center.X, Center.Y);

                // Transforming a Rect yields the axis-aligned box of the rotated rectangle, with
                // Angle in degrees. Take centre (100,100), RadiusX 10 and RadiusY 5. Angle 0 gives
                // (90,95,20,10), and angle 90 gives (95,90,10,20).
                bounds = transform.Transform(bounds);

                return bounds.AsInt32RectRoundOut();
            }
        }

        private Point _center;
        private double _radius;
        private double _radiusX;
        private double _radiusY;
        private double _angle;
        private bool _mask;
        private double _feather;
        private bool _showmask;

        /// <summary>
        /// Redness maxima, set to -1 until SetMax runs. They are internal, so other code can read
        /// them without going through _sync.
        /// </summary>
        internal float _maxRedness;
        internal float _maxLRedness;
        private object _sync;
        private double _darken;
        private double _intensity;
    }
}
