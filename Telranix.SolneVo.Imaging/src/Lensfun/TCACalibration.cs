/*
 * Reads one transverse chromatic aberration calibration from an XML element into a model, a focal
 * value and a coefficient array, and formats it back as text. Linear stores two terms, kr then kb.
 * Poly3 stores six: the red triple br, cr, vr followed by the blue triple bb, cb, vb. ToString
 * indexes Terms by the same layout for each model, so any array assigned to Terms must keep that
 * length.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Telranix.SolneVo.Imaging.Lensfun
{
  public class TCACalibration
  {
    private TCAModel model;
    private float focal;
    private float[] terms;
    public TCACalibration(XElement tca) {
      try {
        // Model names match case-insensitively. An unknown name, or a missing model or focal
        // attribute, throws.
        this.Model = (TCAModel) Enum.Parse(typeof(TCAModel), tca.Attribute((XName) "model").Value, true);
        this.Focal = float.Parse(tca.Attribute((XName) "focal").Value, (IFormatProvider) CultureInfo.InvariantCulture);
        switch (this.Model) {
          case TCAModel.Linear:
            // Both linear terms are required, and a missing kr or kb throws.
            this.Terms = new float[2] {float.Parse(tca.Attribute((XName) "kr").Value, (IFormatProvider) CultureInfo.InvariantCulture), float.Parse(tca.Attribute((XName) "kb").Value, (IFormatProvider) CultureInfo.InvariantCulture)};
            break;
          case TCAModel.Poly3:
            // Each Poly3 coefficient is optional and falls back to 0 when its attribute is absent.
            this.Terms = new float[6] {tca.Attribute((XName) "br") != null ? float.Parse(tca.Attribute((XName) "br").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f, tca.Attribute((XName) "cr") != null ? float.Parse(tca.Attribute((XName) "cr").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f, tca.Attribute((XName) "vr") != null ? float.Parse(tca.Attribute((XName) "vr").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f, tca.Attribute((XName) "bb") != null ? float.Parse(tca.Attribute((XName) "bb").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f, tca.Attribute((XName) "cb") != null ? float.Parse(tca.Attribute((XName) "cb").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f, tca.Attribute((XName) "vb") != null ? float.Parse(tca.Attribute((XName) "vb").Value, (IFormatProvider) CultureInfo.InvariantCulture) : 0.0f};
            break;
        }
      }
      catch (Exception) {
        // Any parse failure reaches the caller unchanged, and no partly built object is returned.
        throw;
      }
    }

    public TCAModel Model {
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
        case TCAModel.Linear:
          return string.Format("Model={0} Focal={1} KR={2} KB={3}", this.Model, this.Focal, this.Terms[0], this.Terms[1]);
        case TCAModel.Poly3:
          return string.Format("Model={0} Focal={1} BR={2} CR={3} VR={4} BB={5} CB={6} VB={7}", this.Model, this.Focal, this.Terms[0], this.Terms[1], this.Terms[2], this.Terms[3], this.Terms[4], this.Terms[5]);
        default:
          return string.Format("Model={0} Focal={1}", this.Model, this.Focal);
      }
    }
  }
}
