namespace Telranix.SolneVo.Imaging.Lensfun
{
    using System.Globalization;
    using System.Windows.Media;
    using System.Linq;
    using System.Xml.Linq;
    using System.Collections.Generic;
    using System;

    /// <summary>
    /// Provides a lens object from LensFun database.
    /// </summary>
    /// <remarks>
    /// See <see href="https://lensfun.github.io/db/"/> for more information on lens description.
    /// </remarks>
    public class Lens
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Lens"/> class.
        /// </summary>
        /// <param name="lens">XML element containing lens description.</param>
        public Lens(XElement lens)
        {
            // The catch only rethrows, so any missing maker or model element, a focal or aperture
            // element with neither value nor both min and max, or an unparsable number propagates
            // to the caller and no Lens is produced.
            try
            {
                Maker = lens.Element("maker").Value;
                Model = lens.Element("model").Value;
                if (lens.Element("cropfactor") != null)
                {
                    CropFactor = float.Parse(lens.Element("cropfactor").Value, CultureInfo.InvariantCulture);
                }

                // Descendants searches the whole subtree, so nested mount, distortion, vignetting
                // and tca elements are all collected, not only direct children.
                Mounts = lens.Descendants("mount").Select(m => m.Value).ToList();
                DistortionCalibrations = lens.Descendants("distortion").Select(v => new DistortionCalibration(v)).ToList();
                VignettingCalibrations = lens.Descendants("vignetting").Select(v => new VignettingCalibration(v)).ToList();
                TCACalibrations = lens.Descendants("tca").Select(v => new TCACalibration(v)).ToList();

                // Compute focal range
                XElement focal = lens.Element("focal");
                // An explicit focal element takes precedence; calibration focals are used only
                // when it is absent.
                if (focal != null)
                {
                    if (focal.Attribute("value") != null)
                    {
                        // A single value means a prime lens, so min and max are equal and the
                        // focal span used by the vignetting distance is zero.
                        MinFocal = MaxFocal = float.Parse(focal.Attribute("value").Value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        MinFocal = float.Parse(focal.Attribute("min").Value, CultureInfo.InvariantCulture);
                        MaxFocal = float.Parse(focal.Attribute("max").Value, CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    // if no focal defined, compute it by using min and max focal from distortions/vigneting/tca
                    List<float> focalValues = new();
                    focalValues.AddRange(DistortionCalibrations.Select(d => d.Focal).Distinct());
                    focalValues.AddRange(VignettingCalibrations.Select(d => d.Focal).Distinct());
                    focalValues.AddRange(TCACalibrations.Select(d => d.Focal).Distinct());
                    // With no calibration entries at all, MinFocal and MaxFocal stay at 0.
                    if (focalValues.Count > 0)
                    {
                        MinFocal = focalValues.Min();
                        MaxFocal = focalValues.Max();
                    }
                }

                // Compute aperture range
                XElement aperture = lens.Element("aperture");
                if (aperture != null)
                {
                    if (aperture.Attribute("value") != null)
                    {
                        MinAperture = MaxAperture = float.Parse(aperture.Attribute("value").Value, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        MinAperture = float.Parse(aperture.Attribute("min").Value, CultureInfo.InvariantCulture);
                        MaxAperture = float.Parse(aperture.Attribute("max").Value, CultureInfo.InvariantCulture);
                    }
                }
                else
                {
                    // if no aperture defined, compute it by using min and max aperture from vigneting datas
                    List<float> apertureValues = new();
                    apertureValues.AddRange(VignettingCalibrations.Select(d => d.Aperture).Distinct());
                    // Only vignetting entries carry an aperture; with none, MinAperture and
                    // MaxAperture stay at 0.
                    if (apertureValues.Count > 0)
                    {
                        MinAperture = apertureValues.Min();
                        MaxAperture = apertureValues.Max();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Try to get distortion model from settings.
        /// </summary>
        /// <param name="focal">Focal used for picture.</param>
        /// <param name="model">Distortion model.</param>
        /// <param name="terms">Value of the distortion.</param>
        public bool TryGetDistortionCorrection(float focal, out LfDistortionModel model, out float[] terms)
        {
            // The model and term count are taken from the first calibration; every other
            // calibration is assumed to have at least as many terms, or Terms[i] throws.
            if (DistortionCalibrations.Count > 0)
            {
                // Get the distortion model
                DistortionCalibration cor = DistortionCalibrations.First();
                model = cor.Model;

                // Interpolate distortion values from all focal values
                if (cor.Model != LfDistortionModel.None)
                {
                    List<Envelope> values = new(cor.Terms.Length);
                    for (int i = 0; i < cor.Terms.Length; ++i)
                    {
                        // Repeat on both ends holds the nearest calibration value for focals
                        // outside the calibrated range instead of extrapolating.
                        var env = new Envelope()
                        {
                            PreBehavior = EnvelopeBehavior.Repeat,
                            PostBehavior = EnvelopeBehavior.Repeat
                        };
                        foreach (DistortionCalibration term in DistortionCalibrations)
                        {
                            // One envelope per term, keyed by focal, so each coefficient is
                            // interpolated independently.
                            env.AddKeyFrame(term.Terms[i], term.Focal);
                        }
                        values.Add(env);
                    }

                    // Any model not listed below leaves terms null while still returning true.
                    terms = null;
                    switch (model)
                    {
                        case LfDistortionModel.Poly3:
                            terms = new float[1] {
                                (float)values[0].Evaluate(focal)
                            };
                            break;
                        case LfDistortionModel.Poly5:
                            terms = new float[2] {
                                (float)values[0].Evaluate(focal), (float)values[1].Evaluate(focal)
                            };
                            break;
                        case LfDistortionModel.Fov1:
                            terms = new float[1]{
                                (float)values[0].Evaluate(focal)
                            };
                            break;
                        case LfDistortionModel.PtLens:
                            terms = new float[3]{
                                (float)values[0].Evaluate(focal), (float)values[1].Evaluate(focal), (float)values[2].Evaluate(focal)
                            };
                            break;
                    }

                    return true;
                }
            }

            model = LfDistortionModel.None;
            terms = null;
            return false;
        }

        /// <summary>
        /// Returns a distance in a normalized space: focal scaled to 0..1 over the lens range,
        /// aperture as 8/f-number and focus distance as 0.1/distance. For example, a 50 mm shot on
        /// a 24-70 lens with a calibration at 70 mm gives a focal component of about 0.43.
        /// </summary>
        private float VignettingCalibration(Lens lens, VignettingCalibration calibration, float focal, float aperture, float distance)
        {
            float delta1 = focal - lens.MinFocal;
            float cfocal = calibration.Focal - lens.MinFocal;
            float d = lens.MaxFocal - lens.MinFocal;
            // A zero focal span (prime lens) skips the division, so the focal component is the raw
            // millimetre difference.
            if (d != 0)
            {
                delta1 /= d;
                cfocal /= d;
            }

            // A zero aperture or distance gives infinity here, which makes r infinite and that
            // calibration's weight zero.
            float delta2 = 8 / aperture;
            float aper = 8 / calibration.Aperture;

            float delta3 = 0.1f / distance;
            float dist = 0.1f / calibration.Distance;

            float a = cfocal - delta1;
            float b = aper - delta2;
            float c = dist - delta3;

            return (float)Math.Sqrt(a * a + b * b + c * c);
        }

        /// <summary>
        /// Try to get vignetting model from settings.
        /// </summary>
        /// <param name="focal">Focal used for picture.</param>
        /// <param name="aperture">Aperture used for picture.</param>
        /// <param name="distance">Distance of the focused point in meters.</param>
        /// <param name="correction">Vignetting amounts.</param>
        public bool TryGetVignettingCorrection(float focal, float aperture, float distance, out VignettingCalibration correction)
        {
            // Starts from an empty accumulator with three terms; the result carries the shot's own
            // focal, aperture and distance, not a calibration's.
            correction = new VignettingCalibration();
            correction.Focal = focal;
            correction.Aperture = aperture;
            correction.Distance = distance;
            correction.Model = VignettingModel.None;
            correction.Terms = new float[3];

            float totalweight = 0;
            float pinterp = 3.5f;
            float minr = float.MaxValue;

            foreach (VignettingCalibration cor in VignettingCalibrations)
            {
                // The first calibration fixes the model; entries with a different model are
                // skipped so terms of different models are never mixed.
                if (correction.Model == VignettingModel.None)
                {
                    correction.Model = cor.Model;
                }
                else if (correction.Model != cor.Model)
                {
                    continue;
                }

                float r = VignettingCalibration(this, cor, focal, aperture, distance);
                // A near-exact match returns that calibration object itself rather than a copy.
                if (r < 0.0001)
                {
                    correction = cor;
                    return true;
                }

                minr = Math.Min(minr, r);
                // Inverse-distance weighting with power 3.5, so nearer calibrations dominate
                // strongly: at r = 0.5 the weight is about 11, at r = 1 it is 1.
                float weight = Math.Abs(1.0f / (float)Math.Pow(r, pinterp));

                for (int t = 0; t < correction.Terms.Length; ++t)
                {
                    // Each calibration is assumed to have at least three terms.
                    correction.Terms[t] += weight * cor.Terms[t];
                }

                totalweight += weight;
            }

            // If even the nearest calibration is more than 1 away in the normalized space, no
            // correction is reported. This also covers an empty calibration list, since minr stays
            // at float.MaxValue.
            if (minr > 1f)
            {
                return false;
            }

            // Terms become the weighted average of the calibrations' terms.
            if ((totalweight > 0) && (minr < float.MaxValue))
            {
                for (int t = 0; t < correction.Terms.Length; ++t)
                {
                    correction.Terms[t] /= totalweight;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets or sets the lens maker.
        /// </summary>
        public string Maker { get; set; }

        /// <summary>
        /// Gets or sets the lens model.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Gets or sets the lens mount.
        /// </summary>
        public List<string> Mounts { get; set; }

        /// <summary>
        /// Gets or sets the lens crop factor.
        /// </summary>
        public float? CropFactor { get; set; }

        /// <summary>
        /// Gets or sets the minimum focal length (in mm).
        /// </summary>
        public float MinFocal { get; set; }

        /// <summary>
        /// Gets or sets the maximum focal length (in mm).
        /// </summary>
        public float MaxFocal { get; set; }

        /// <summary>
        /// Gets or sets the minimum aperture (in f-number).
        /// </summary>
        public float MinAperture { get; set; }

        /// <summary>
        /// Gets or sets the maximum aperture (in f-number).
        /// </summary>
        public float MaxAperture { get; set; }

        /// <summary>
        /// Gets or sets the center of lens X.
        /// </summary>
        public float CenterX { get; set; }

        /// <summary>
        /// Gets or sets the center of lens Y.
        /// </summary>
        public float CenterY { get; set; }

        /// <summary>
        /// Gets the list of distortions.
        /// </summary>
        public List<DistortionCalibration> DistortionCalibrations { get; set; }

        /// <summary>
        /// Gets the list of vignetting.
        /// </summary>
        public List<VignettingCalibration> VignettingCalibrations { get; set; }

        /// <summary>
        /// Gets the list of chromatic aberations.
        /// </summary>
        public List<TCACalibration> TCACalibrations { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Lens"/> class.
        /// </summary>
        public Lens()
        {
        }

        public override string ToString()
        {
            return Model;
        }
    }
}
