/*
 * Data holders for lens calibration records: a maker with its lenses and cameras, a camera's
 * maker, model, mount and crop factor, and a vignetting calibration read from an XML element. The
 * vignetting constructor parses attributes in invariant culture and fills the polynomial terms
 * only for the PA model, and its ToString relies on that. Maker and Camera override ToString to
 * return one name, so either object prints as that name when shown as text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;

namespace Telranix.SolneVo.Imaging.Lensfun
{
    public class Maker
    {
        #region Fields
        string name;
        
        /// <summary>
        /// Neither list is created here; both stay null until a caller assigns them through the
        /// properties.
        /// </summary>
        List<Lens> lenses;

        List<Camera> cameras;
        #endregion

        #region Properties
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public List<Lens> Lenses
        {
            get { return this.lenses; }
            set { this.lenses = value; }
        }

        public List<Camera> Cameras
        {
            get { return this.cameras; }
            set { this.cameras = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns Name as it is, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }
        #endregion
    }

    public class Camera
    {
        #region Fields
        string maker;

        string model;

        string mount;

        double cropFactor;
        #endregion

        #region Properties
        public string Maker
        {
            get { return this.maker; }
            set { this.maker = value; }
        }

        public string Model
        {
            get { return this.model; }
            set { this.model = value; }
        }

        public string Mount
        {
            get { return this.mount; }
            set { this.mount = value; }
        }

        public double CropFactor
        {
            get { return this.cropFactor; }
            set { this.cropFactor = value; }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Prints only the model, so cameras from different makers with the same model print alike.
        /// </summary>
        public override string ToString()
        {
            return this.Model;
        }
        #endregion
    }

    public class Calibration
    {
    }

    public class VignettingCalibration
    {
        #region Fields
        VignettingModel model;

        float focal;

        float aperture;

        float distance;

        float[] terms;
        #endregion

        #region Constructors

        /// <summary>
        /// Leaves every field at its default, so Terms is null and Model holds the enum's default
        /// value.
        /// </summary>
        public VignettingCalibration()
        {
        }
        
        /// <summary>
        /// Reads the model name case-insensitively, and focal, aperture and distance as floats in
        /// invariant culture, so a point is the decimal separator whatever the machine's locale. A
        /// missing attribute makes Attribute return null and the Value access throw; an unknown
        /// model name or a badly formed number throws from Enum.Parse or float.Parse.
        /// </summary>
        public VignettingCalibration(XElement vignetting)
        {
            try
            {
                this.Model = (VignettingModel)Enum.Parse(typeof(VignettingModel), vignetting.Attribute("model").Value, true);
                this.Focal = float.Parse(vignetting.Attribute("focal").Value, CultureInfo.InvariantCulture);
                this.Aperture = float.Parse(vignetting.Attribute("aperture").Value, CultureInfo.InvariantCulture);
                this.Distance = float.Parse(vignetting.Attribute("distance").Value, CultureInfo.InvariantCulture);
                // Only the PA model reads k1, k2 and k3, in that order; for any other model Terms
                // stays null.
                if (this.Model == VignettingModel.PA)
                    this.Terms = new float[] { float.Parse(vignetting.Attribute("k1").Value, CultureInfo.InvariantCulture), float.Parse(vignetting.Attribute("k2").Value, CultureInfo.InvariantCulture), float.Parse(vignetting.Attribute("k3").Value, CultureInfo.InvariantCulture) };
            }
            catch (Exception)
            {
                // Rethrows the same exception with its stack trace intact.
                throw;
            }
        }
        #endregion

        #region Properties

        public VignettingModel Model
        {
            get { return this.model; }
            set { this.model = value; }
        }
        
        public float Focal
        {
            get { return this.focal; }
            set { this.focal = value; }
        }

        public float Aperture
        {
            get { return this.aperture; }
            set { this.aperture = value; }
        }

        public float Distance
        {
            get { return this.distance; }
            set { this.distance = value; }
        }

        public float[] Terms
        {
            get { return this.terms; }
            set { this.terms = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The PA case reads Terms[0] to Terms[2], so Terms must hold three values whenever Model
        /// is PA; objects built from XML do, while ones built with the empty constructor must be
        /// given them. Numbers are formatted in the current culture, unlike the invariant parsing.
        /// </summary>
        public override string ToString()
        {
            switch (this.Model)
            {
                case VignettingModel.PA:
                    return string.Format("Model={0} Focal={1} Aperture={2} Distance={3} K1={4} K2={5} K3={6}", this.Model, this.Focal, this.Aperture, this.Distance, this.Terms[0], this.Terms[1], this.Terms[2]);
                default:
                    return string.Format("Model={0} Focal={1} Aperture={2} Distance={3}", this.Model, this.Focal, this.Aperture, this.Distance);
            }
        }
        #endregion
    }
}
