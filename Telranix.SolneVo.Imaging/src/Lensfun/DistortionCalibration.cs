/*
 * Reads one distortion calibration from an XML element into a model, a focal value and a
 * coefficient array for that model, and formats it back as text. The constructor chooses which
 * attributes to read from the parsed model, so Terms holds one value for Poly3 and Fov1, two for
 * Poly5 and three for PtLens. ToString indexes Terms by the same layout for each model.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Telranix.SolneVo.Imaging.Lensfun
{
  public class DistortionCalibration
  {
    private LfDistortionModel model;
    private float focal;
    private float[] terms;
    public DistortionCalibration(XElement distortion) {
      // Model names match case-insensitively, so "poly3" and "POLY3" give the same value. An
      // unknown name, or a missing model or focal attribute, throws before any term is read.
      this.Model = (LfDistortionModel) Enum.Parse(typeof(LfDistortionModel), distortion.Attribute((XName) "model").Value, true);
      // Invariant culture keeps "0.5" parsing as one half even where the locale uses a comma as
      // the decimal separator.
      this.Focal = float.Parse(distortion.Attribute((XName) "focal").Value, (IFormatProvider) CultureInfo.InvariantCulture);
      // A model with no case here leaves Terms null, and ToString's default branch never reads
      // Terms.
      switch (this.Model) {
        case LfDistortionModel.Poly3:
          this.Terms = new float[1] {float.Parse(distortion.Attribute((XName) "k1").Value, (IFormatProvider) CultureInfo.InvariantCulture)};
          break;
        case LfDistortionModel.Poly5:
          this.Terms = new float[2] {float.Parse(distortion.Attribute((XName) "k1").Value, (IFormatProvider) CultureInfo.InvariantCulture), float.Parse(distortion.Attribute((XName) "k2").Value, (IFormatProvider) CultureInfo.InvariantCulture)};
          break;
        case LfDistortionModel.Fov1:
          this.Terms = new float[1] {float.Parse(distortion.Attribute((XName) "omega").Value, (IFormatProvider) CultureInfo.InvariantCulture)};
          break;
        case LfDistortionModel.PtLens:
          // PtLens coefficients are optional and default to 0 when absent, unlike the required
          // terms of the other models.
          this.Terms = new float[3] {distortion.Attribute((XName) "a") != null ? float.Parse(distortion.Attribute((XName) "a").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f, distortion.Attribute((XName) "b") != null ? float.Parse(distortion.Attribute((XName) "b").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f, distortion.Attribute((XName) "c") != null ? float.Parse(distortion.Attribute((XName) "c").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f};
          break;
      }
    }

    public LfDistortionModel Model {
      get {
        return this.model;
      }
      set {
        model = value;
      }
    }

    public float Focal {
      get {
        return this.focal;
      }
      set {
        focal = value;
      }
    }

    public float[] Terms {
      get {
        return this.terms;
      }
      set {
        terms = value;
      }
    }

    public override string ToString() {
      switch (this.Model) {
        case LfDistortionModel.Poly3:
          return string.Format("Model={0} Focal={1} K1={2}", this.Model, this.Focal, this.Terms[0]);
        case LfDistortionModel.Poly5:
          return string.Format("Model={0} Focal={1} K1={2} K2={3}", this.Model, this.Focal, this.Terms[0], this.Terms[1]);
        case LfDistortionModel.Fov1:
          return string.Format("Model={0} Focal={1} Omega={2}", this.Model, this.Focal, this.Terms[0]);
        case LfDistortionModel.PtLens:
          return string.Format("Model={0} Focal={1} A={2} B={3} C={4}", this.Model, this.Focal, this.Terms[0], this.Terms[1], this.Terms[2]);
        default:
          return string.Format("Model={0} Focal={1}", this.Model, this.Focal);
      }
    }
  }
}
