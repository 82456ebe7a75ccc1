using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Plain description of a camera body and its sensor, with no checks on the values.
    /// </summary>
    public class Camera
    {
        private string _brand;
        private string _name;
        private double _mpix;
        private string _sensor;
        private string _type;
        private Size _sensorSize;
        private Size _aspectRatio;
        private double _focalLengthMultiplier;
        private Size _resolution;

        /// <summary>
        /// Camera Brand
        /// </summary>
        public string Brand
        {
            get
            {
                return _brand;
            }

            set
            {
                _brand = value;
            }
        }

        /// <summary>
        /// Camera name
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
            }
        }

        /// <summary>
        /// Camera resolution in megapixels
        /// </summary>
        public double Mpix
        {
            get
            {
                return _mpix;
            }

            set
            {
                _mpix = value;
            }
        }

        /// <summary>
        /// Sensor of the camera
        /// </summary>
        public string Sensor
        {
            get
            {
                return _sensor;
            }

            set
            {
                _sensor = value;
            }
        }

        /// <summary>
        /// Type of camera (DSLR, bridge, ...)
        /// </summary>
        public string Type
        {
            get
            {
                return _type;
            }

            set
            {
                _type = value;
            }
        }

        /// <summary>
        /// Width and Height in mm of the sensor
        /// </summary>
        public Size SensorSize
        {
            get
            {
                return _sensorSize;
            }

            set
            {
                _sensorSize = value;
            }
        }

        /// <summary>
        /// Aspect ratio for the pixels (x axis vs y axis)
        /// </summary>
        public Size AspectRatio
        {
            get
            {
                return _aspectRatio;
            }

            set
            {
                _aspectRatio = value;
            }
        }

        /// <summary>
        /// Focal length multiplier
        /// </summary>
        public double FocalLengthMultiplier
        {
            get
            {
                return _focalLengthMultiplier;
            }

            set
            {
                _focalLengthMultiplier = value;
            }
        }

        /// <summary>
        /// resolution in pixels width and height
        /// </summary>
        public Size Resolution
        {
            get
            {
                return _resolution;
            }

            set
            {
                _resolution = value;
            }
        }

        /// <summary>
        /// Full name of the camera
        /// </summary>
        public string FullName
        {
            get { return this.Brand + " " + this.Name; }
        }

    }
}
