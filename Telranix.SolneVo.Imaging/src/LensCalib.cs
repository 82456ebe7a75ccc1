/*
 * Holds lens correction calibration points and groups them into a list-based set that also carries
 * a crop factor. The set answers its Has... queries by testing the runtime subtype of each entry.
 * Distortion and chromatic aberration points come either from explicit constructor arguments or
 * from the attributes of an XML node. Each kind has an Interpolate method that blends two points
 * of the same model for a focal length lying between them. Only the XML distortion constructor
 * fills RealFocal: it takes the attribute when one is present and otherwise estimates it from the
 * coefficients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Telranix.SolneVo.Imaging.Lensfun;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Base class for single lens calibration data
    /// </summary>
    public class LensCalib
    {
    }

    /// <summary>
    /// Stores all calibration for a given camera and lens type
    /// </summary>
    public class LensCalibrationSet : List<LensCalib>
    {
        /// <summary>
        /// The default of 1 never survives construction, because the only constructor overwrites it
        /// with the caller's value.
        /// </summary>
        private readonly double _cropFactor = 1;

        /// <summary>
        /// Creates a new instance of the <see cref="LensCalibrationSet"/> class
        /// </summary>
        public LensCalibrationSet(double crop)
        {
            _cropFactor = crop;
        }

        /// <summary>
        /// Crop factor
        /// </summary>
        public double CropFactor => this._cropFactor;

        /// <summary>
        /// Returns true if the set contains vignetting information
        /// </summary>
        public bool HasVignetting()
        {
            // An empty set returns false. Plain LensCalib instances never match any of these three
            // checks.
            return this.Any(c => c is LensCalibVignetting);
        }

        /// <summary>
        /// Returns true if the set contains chromatic aberration information
        /// </summary>
        public bool HasTCA()
        {
            return this.Any(c => c is LensCalibTCA);
        }

        /// <summary>
        /// Returns true if the set contains distortion
        /// </summary>
        public bool HasDistortion()
        {
            return this.Any(c => c is LensCalibDistortion);
        }
    }

    /// <summary>
    /// Lens Geometry Calibration data
    /// </summary>
    public class LensCalibDistortion : LensCalib
    {
        /// <summary>
        /// Constructs a new <see cref="LensCalibDistortion"/> object
        /// </summary>
        public LensCalibDistortion(LfDistortionModel model, double focal, double a, double b, double c)
        {
            // This constructor leaves K1 and RealFocal at 0, since RealFocal is derived only when
            // parsing XML.
            Model = model;
            FocalLength = focal;
            A = a;
            B = b;
            C = c;
        }

        /// <summary>
        /// Constructs a new <see cref="LensCalibDistortion"/> object
        /// </summary>
        public LensCalibDistortion(LfDistortionModel model, double focal, double k1)
        {
            // This constructor leaves A, B, C and RealFocal at 0.
            Model = model;
            FocalLength = focal;
            K1 = k1;
        }

        /// <summary>
        /// Constructs a new <see cref="LensCalibDistortion"/> object
        /// </summary>
        /// <param name="root"></param>
        public LensCalibDistortion(XmlNode root)
        {
            // Names are matched exactly and case-sensitively, and unknown attributes are ignored.
            // A repeated attribute lets the later value win. A value that fails to parse keeps the
            // earlier one, which is 0 if none was set. root must be an element node, because
            // XmlNode.Attributes is null for other node types.
            foreach (XmlAttribute attribute in root.Attributes)
            {
                if (attribute.Name == "model")
                {
                    var modelName = attribute.Value;
                    // An empty model attribute throws here, because index 0 does not exist. A name
                    // that does not match leaves Model at the enum's default value.
                    modelName = modelName[0].ToString().ToUpperInvariant() + modelName.Substring(1);
                    if (Enum.TryParse<LfDistortionModel>(modelName, true, out var model))
                    {
                        Model = model;
                    }
                    continue;
                }
                if (attribute.Name == "focal")
                {
                    // Invariant culture makes "1.5" parse the same on every locale.
                    // NumberStyles.Float accepts a sign, a decimal point, an exponent and
                    // surrounding whitespace, but not thousands separators.
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double focal))
                    {
                        continue;
                    }
                    FocalLength = focal;
                    continue;
                }
                if (attribute.Name == "real-focal")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var focal))
                    {
                        continue;
                    }
                    RealFocal = focal;
                    continue;
                }
                if (attribute.Name == "k1")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var k1))
                    {
                        continue;
                    }
                    K1 = k1;
                    continue;
                }
                if (attribute.Name == "a")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var a))
                    {
                        continue;
                    }
                    A = a;
                    continue;
                }
                if (attribute.Name == "b")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var b))
                    {
                        continue;
                    }
                    B = b;
                    continue;
                }
                if (attribute.Name == "c")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var c))
                    {
                        continue;
                    }
                    C = c;
                    continue;
                }
            }
            // Only a positive real-focal attribute counts as given. A missing value, or one of 0
            // or less, falls through to the estimate.
            if (RealFocal > 0)
            {
                // This records that RealFocal came from the XML attribute rather than from the
                // estimate below.
                _HasRealFocal = true;
            }
            else {
                if (Model == LfDistortionModel.PtLens)
                {
                    // For example, focal 50 with a=0.01, b=-0.02 and c=0.03 gives 50 × (1 − 0.02)
                    // = 49.
                    RealFocal = FocalLength * (1d - A - B - C);
                }
                else if (Model == LfDistortionModel.Poly3)
                {
                    // For example, focal 24 with k1=-0.05 gives 24 × 1.05 = 25.2.
                    RealFocal = FocalLength * (1d - K1);
                }
                else
                {
                    // Models other than PtLens and Poly3 use the nominal focal length unchanged.
                    RealFocal = FocalLength;
                }
            }
        }

        /// <summary>
        /// This is set only by the XML constructor, and only when a positive real-focal attribute
        /// was read.
        /// </summary>
        bool _HasRealFocal;

        /// <summary>
        /// The internal field and the internal setters let code in this assembly change a point
        /// that stays read-only to outside callers.
        /// </summary>
        internal LfDistortionModel _Model;
        /// <summary>
        /// Distortion model of this calibration point
        /// </summary>
        public LfDistortionModel Model { get => _Model; internal set => _Model = value; }

        double _FocalLength;
        /// <summary>
        /// Focal length of this calibration point
        /// </summary>
        public double FocalLength { get => _FocalLength; internal set => _FocalLength = value; }


        double _RealFocal;
        /// <summary>
        /// Real focal length of this calibration point
        /// </summary>
        public double RealFocal { get => _RealFocal; internal set => _RealFocal = value; }

        double _k1;
        /// <summary>
        /// Only valid for poly3
        /// </summary>
        public double K1 { get => _k1; internal set => _k1 = value; }

        double _a;
        /// <summary>
        /// Only valid for PTLENS
        /// </summary>
        public double A { get => _a; internal set => _a = value; }

        double _b;
        /// <summary>
        /// Only valid for PTLENS
        /// </summary>
        public double B { get => _b; internal set => _b = value; }

        double _c;

        /// <summary>
        /// Only valid for PTLENS
        /// </summary>
        public double C { get => _c; internal set => _c = value; }

        /// <summary>
        /// Interpolates two distortion points
        /// </summary>
        public static LensCalibDistortion Interpolate(LensCalibDistortion d1, LensCalibDistortion d2, double focalLength)
        {
            // A model mismatch yields null, so callers must check the result. d1 is expected to be
            // the shorter focal length. Outside the span, the input object itself is returned
            // rather than a copy.
            if (d1.Model != d2.Model)
            {
                return null;
            }

            if (focalLength <= d1.FocalLength)
            {
                return d1;
            }

            if (focalLength >= d2.FocalLength)
            {
                return d2;
            }

            // For example, d1 at 24, d2 at 70 and a target of 35 give alpha = 11/46 ≈ 0.239. If
            // both points share one focal length, the two checks above already return, so the
            // divisor here is never zero.
            var alpha = (focalLength - d1.FocalLength) / (d2.FocalLength - d1.FocalLength);
            if (d1.Model == LfDistortionModel.PtLens)
            {
                // The result uses the five-argument constructor, so its K1 and RealFocal are 0.
                return new LensCalibDistortion(d1.Model, focalLength, MathHelper.Lerp(d1.A, d2.A, alpha), MathHelper.Lerp(d1.B, d2.B, alpha), MathHelper.Lerp(d1.C, d2.C, alpha));
            }

            // Every model other than PtLens, Poly3 included, is blended through K1 alone, and the
            // result has A, B, C and RealFocal at 0.
            return new LensCalibDistortion(d1.Model, focalLength, MathHelper.Lerp(d1.K1, d2.K1, alpha));
        }
    }

    /// <summary>
    /// Lens Chromatic Abberration Calibration data
    /// </summary>
    public class LensCalibTCA : LensCalib
    {
        /// <summary>
        /// Unlike the distortion point, Model has a public setter, so any caller can change it
        /// after construction.
        /// </summary>
        internal TCAModel _Model;
        /// <summary>
        /// Chromatic abberration model of this calibration point
        /// </summary>
        public TCAModel Model { get => _Model; set => _Model = value; }

        /// <summary>
        /// The field is readonly, yet the XML constructor can still assign it because the
        /// assignment happens inside a constructor.
        /// </summary>
        private readonly double _FocalLength;

        /// <summary>
        /// Focal length of this calibration point
        /// </summary>
        public double FocalLength {
            get => _FocalLength;
        }

        /// <summary>
        /// Construct
        /// </summary>
        public LensCalibTCA(TCAModel model, double focal)
        {
            // This constructor leaves all six coefficients at 0.
            Model = model;
            _FocalLength = focal;
        }
        /// <summary>
        /// Construct
        /// </summary>
        public LensCalibTCA(TCAModel model, double focal, double bb, double br, double cb, double cr, double vb, double vr) : this(model, focal)
        {
            // The parameter order is bb, br, cb, cr, vb, vr, and it differs from the field order
            // below, so positional calls must follow the signature.
            BB = bb;
            BR = br;
            CB = cb;
            CR = cr;
            VB = vb;
            VR = vr;
        }

        /// <summary>
        /// Construct a new calibration from a node
        /// </summary>
        public LensCalibTCA(XmlNode root)
        {
            // This loop follows the same rules as the distortion parser: exact names, unknown or
            // unparsable attributes ignored, and the later duplicate winning. A missing focal
            // leaves FocalLength at 0.
            foreach (XmlAttribute attribute in root.Attributes)
            {
                if (attribute.Name == "model")
                {
                    var modelName = attribute.Value;
                    // An empty model attribute throws here. An unmatched name leaves Model at its
                    // default value.
                    modelName = modelName[0].ToString().ToUpperInvariant() + modelName.Substring(1);
                    if (Enum.TryParse<TCAModel>(modelName, true, out var model))
                    {
                        Model = model;
                    }
                    continue;
                }
                if (attribute.Name == "focal")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double focal))
                    {
                        continue;
                    }
                    _FocalLength = focal;
                    continue;
                }
                if (attribute.Name == "vr")
                {

                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double vr))
                    {
                        continue;
                    }
                    VR = vr;
                    continue;
                }
                if (attribute.Name == "vb")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double vb))
                    {
                        continue;
                    }
                    VB = vb;
                    continue;
                }
                if (attribute.Name == "br")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double br))
                    {
                        continue;
                    }
                    BR = br;
                    continue;
                }
                if (attribute.Name == "bb")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double bb))
                    {
                        continue;
                    }
                    BB = bb;
                    continue;
                }
                if (attribute.Name == "cr")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double cr))
                    {
                        continue;
                    }
                    CR = cr;
                    continue;
                }
                if (attribute.Name == "cb")
                {
                    if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double cb))
                    {
                        continue;
                    }
                    CB = cb;
                    continue;
                }
            }
        }

        double _vr;
        /// <summary>
        /// vr value at focal length
        /// </summary>
        public double VR { get => _vr; set => _vr = value; }

        double _vb;
        /// <summary>
        /// vb value at focal length
        /// </summary>
        public double VB { get => _vb; set => _vb = value; }

        double _br;
        /// <summary>
        /// Br value at focal length
        /// </summary>
        public double BR { get => _br; set => _br = value; }


        double _bb;
        /// <summary>
        /// Bb value at focal length
        /// </summary>
        public double BB { get => _bb; set => _bb = value; }

        double _cr;
        /// <summary>
        /// cr value at focal length
        /// </summary>
        public double CR { get => _cr; set => _cr = value; }

        double _cb;
        /// <summary>
        /// cb value at focal length
        /// </summary>
        public double CB { get => _cb; set => _cb = value; }

        /// <summary>
        /// Interpolates two TCA calibration points
        /// </summary>
        public static LensCalibTCA Interpolate(LensCalibTCA d1, LensCalibTCA d2, double focalLength)
        {
            // This behaves like the distortion version: null on a model mismatch, and the input
            // object itself when the target lies outside the span.
            if (d1.Model != d2.Model)
            {
                return null;
            }

            if (focalLength <= d1.FocalLength)
            {
                return d1;
            }

            if (focalLength >= d2.FocalLength)
            {
                return d2;
            }

            var alpha = (focalLength - d1.FocalLength) / (d2.FocalLength - d1.FocalLength);
            // All six coefficients share one alpha. The new point carries the requested focal
            // length rather than either input's.
            return new LensCalibTCA(d1.Model, focalLength) { VR = MathHelper.Lerp(d1.VR, d2.VR, alpha), VB = MathHelper.Lerp(d1.VB, d2.VB, alpha), BR = MathHelper.Lerp(d1.BR, d2.BR, alpha), BB = MathHelper.Lerp(d1.BB, d2.BB, alpha), CR = MathHelper.Lerp(d1.CR, d2.CR, alpha), CB = MathHelper.Lerp(d1.CB, d2.CB, alpha) };
        }
    }
}
