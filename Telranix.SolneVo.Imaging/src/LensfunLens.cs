/*
 * Loads lens calibration data from XML database files and derives correction coefficients for a
 * requested crop factor, focal length, aperture and distance. A maker object reads its files once,
 * under a lock, on the first access to any of its lists; it merges lenses whose names match and
 * sorts each list by name. Each lens parses its XML element into calibration sets keyed by crop
 * factor and records the focal range its entries span. Each query first picks the best-matching
 * set by crop ratio. It then returns an exact calibration or blends neighbours: vignetting by
 * inverse-distance weighting over focal, aperture and distance, and distortion and TCA by a
 * Catmull-Rom spline across the nearest focal lengths on each side.
 */
using Telranix.SolneVo.Imaging.Lensfun;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Holds one vignetting calibration: its model, the focal length, aperture and distance it was
    /// measured at, and a variable-length coefficient array whose first three entries are exposed
    /// as K1 to K3.
    /// </summary>
    public class LensCalibVignetting : LensCalib
    {
        private readonly VignettingModel model;
        private readonly double focal;
        private readonly double aperture;
        private readonly double distance;

        /// <summary>
        /// Starts empty, so a calibration parsed from XML has only as many terms as the highest
        /// k-attribute it saw; the K setters grow it on demand.
        /// </summary>
        private double[] terms = new double[0];

        /// <summary>
        /// Keeps the supplied array itself as Terms, so later writes through K1 to K3 or Terms
        /// change that caller-owned array unless a setter has to resize it first.
        /// </summary>
        public LensCalibVignetting(VignettingModel model, double focal, double aperture, double distance, params double[] terms)
        {
            this.model = model;
            this.focal = focal;
            this.aperture = aperture;
            this.distance = distance;
            Terms = terms;
        }

        /// <summary>
        /// Reads the attributes of a vignetting element. Unknown attributes are ignored, and values
        /// that fail to parse leave the field at its default: zero, or the enum's default model.
        /// Numbers use the invariant culture, so a decimal point parses regardless of the machine
        /// locale.
        /// </summary>
        public LensCalibVignetting(XmlNode root)
        {
            foreach (XmlAttribute node in root.Attributes)
            {
                if (node.Name == "model")
                {
                    var inStr = node.Value;
                    // The model attribute must be non-empty, since its first character is read
                    // here before the case-insensitive enum parse.
                    inStr = inStr[0].ToString().ToUpperInvariant() + inStr.Substring(1);
                    if (Enum.TryParse(inStr, true, out VignettingModel tryout))
                    {
                        model = tryout;
                    }
                }
                else if (node.Name == "focal")
                {
                    if (double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double tryout))
                    {
                        focal = tryout;
                    }
                }
                else if (node.Name == "aperture")
                {
                    if (double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double tryout))
                    {
                        aperture = tryout;
                    }
                }
                else if (node.Name == "distance")
                {
                    if (double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double tryout))
                    {
                        distance = tryout;
                    }
                }
                else if (node.Name == "k1")
                {
                    if (double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double tryout))
                    {
                        // Setting K1 to K3 grows Terms as needed, so a lone k3 attribute yields
                        // three terms with the first two left at zero.
                        K1 = tryout;
                    }
                }
                else if (node.Name == "k2")
                {
                    if (double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double tryout))
                    {
                        K2 = tryout;
                    }
                }
                else if (node.Name == "k3")
                {
                    if (double.TryParse(node.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double tryout))
                    {
                        K3 = tryout;
                    }
                }
            }
        }

        public VignettingModel Model => model;

        public double FocalLength => focal;

        public double Aperture => aperture;

        public double Distance => distance;

        /// <summary>
        /// Reading K1 needs at least one term, K2 two and K3 three; the setters instead resize the
        /// backing array, keeping existing values and padding with zeros.
        /// </summary>
        public double K1
        {
            get => Terms[0];
            set
            {
                if (Terms.Length < 1)
                {
                    // Array.Resize swaps in a new, larger array, so a reference previously
                    // obtained from Terms no longer sees later writes.
                    Array.Resize(ref terms, 1);
                }
                Terms[0] = value;
            }
        }

        public double K2
        {
            get => Terms[1];
            set
            {
                if (Terms.Length < 2)
                {
                    Array.Resize(ref terms, 2);
                }
                Terms[1] = value;
            }
        }

        public double K3
        {
            get => Terms[2];
            set
            {
                if (Terms.Length < 3)
                {
                    Array.Resize(ref terms, 3);
                }
                Terms[2] = value;
            }
        }

        /// <summary>
        /// The setter is private, but the returned array can still be written element by element by
        /// any caller, as TryGetVignetting does.
        /// </summary>
        public double[] Terms
        {
            get => terms;
            private set => terms = value;
        }

        /// <summary>
        /// Linearly blends two calibrations of the same model by focal length, assuming d1 has the
        /// lower focal length. Outside that range the nearer input object itself is returned, and
        /// differing models yield null. For d1 at 20 mm, d2 at 50 mm and a request of 35 mm, t is
        /// 15 / 30 = 0.5, so aperture, distance and K1 to K3 are midpoints. Both inputs need at
        /// least three terms, and the result always has exactly three.
        /// </summary>
        public static LensCalibVignetting Interpolate(LensCalibVignetting d1, LensCalibVignetting d2, double focalLength)
        {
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

            var t = (focalLength - d1.FocalLength) / (d2.FocalLength - d1.FocalLength);
            return new LensCalibVignetting(
                d1.Model,
                focalLength,
                MathHelper.Lerp(d1.Aperture, d2.Aperture, t),
                MathHelper.Lerp(d1.Distance, d2.Distance, t),
                new double[]
                {
                    MathHelper.Lerp(d1.K1, d2.K1, t),
                    MathHelper.Lerp(d1.K2, d2.K2, t),
                    MathHelper.Lerp(d1.K3, d2.K3, t)
                }
            );
        }
    }

    /// <summary>
    /// Groups the lenses, cameras and mounts read from one or more database files; the lists are
    /// built on the first access to any of the three properties.
    /// </summary>
    public class LensfunMaker
    {
        /// <summary>
        /// Guards the one-time load, so concurrent first reads of Lenses, Mounts or Cameras cannot
        /// build the lists twice.
        /// </summary>
        private readonly object lockObject;
        private List<LensfunLens> lenses;
        private List<LensfunMount> mounts;
        private List<LensfunCamera> cameras;

         public List<LensfunLens> Lenses
        {
            get
            {
                ForceInitial();
                return lenses;
            }
        }

        public List<LensfunMount> Mounts
        {
             get
             {
                 ForceInitial();
                 return mounts;
             }
        }

         public List<LensfunCamera> Cameras
        {
            get
            {
                ForceInitial();
                return cameras;
            }
        }

        /// <summary>
        /// Loads every file in FileNames, in list order, the first time it runs. Later calls return
        /// at once, so files added to FileNames after that are not read. The lists are handed out
        /// directly, so all callers share, and can modify, the loaded state.
        /// </summary>
        void ForceInitial()
        {
            lock (lockObject)
            {
                // Checking lenses alone is enough because the three lists are created together
                // inside the same lock.
                if (lenses != null)
                    return;
                lenses = new List<LensfunLens>();
                mounts = new List<LensfunMount>();
                cameras = new List<LensfunCamera>();

                foreach (var filename in FileNames)
                {
                    var doc = new XmlDocument();
                    doc.Load(filename);
                    // The document's last child is taken as the root element; its lens, camera and
                    // mount children are read, and children with other names are ignored.
                    var cameraNode = doc.LastChild;
                    if (cameraNode.HasChildNodes)
                    {
                        foreach (XmlNode node in cameraNode.ChildNodes)
                        {
                            if (node.Name == "lens")
                            {
                                var l = new LensfunLens(node);
                                // Lenses with the same Name, even from different files, become one
                                // entry: the later lens's calibration sets and focal range are
                                // folded into the first. Cameras and mounts are added as separate
                                // entries even when duplicated.
                                var mergeWith = lenses.FirstOrDefault(x => x.Name == l.Name);
                                if (mergeWith != null)
                                {
                                    mergeWith.Merge(l);
                                }
                                else
                                {
                                    lenses.Add(l);
                                }
                            }
                            if (node.Name == "camera")
                            {
                                var l = new LensfunCamera(node);
                                cameras.Add(l);
                            }
                            if (node.Name == "mount")
                            {
                                var l = new LensfunMount(node);
                                mounts.Add(l);
                            }
                        }
                    }
                }

                // sorting by model name
                lenses.Sort((LensfunLens a, LensfunLens b) => a.Name.CompareTo(b.Name));
                // Like lenses, cameras and mounts are ordered with string.CompareTo, which
                // compares using the current culture.
                cameras.Sort((LensfunCamera a, LensfunCamera b) => a.Name.CompareTo(b.Name));
                mounts.Sort((LensfunMount a, LensfunMount b) => a.Name.CompareTo(b.Name));
            }
        }

        /// <summary>
        /// Registers the first database file; more can be appended through FileNames before the
        /// first list access.
        /// </summary>
        public LensfunMaker(string name, string fileName)
        {
            lockObject = new object();
            this.name = name;
            FileNames.Add(fileName);
        }

        private readonly string name;

        public string Name => name;

        private readonly List<string> fileNames = new List<string>();

        public List<string> FileNames => fileNames;

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Describes one lens model and the calibration sets measured for it, one set per crop factor,
    /// and answers interpolation queries against them.
    /// </summary>
    public class LensfunLens
    {
        /// <summary>
        /// Minumum focal
        /// </summary>
        private double minFocal = double.MaxValue;
        /// <summary>
        /// Maximum focal
        /// </summary>
        private double maxFocal = double.MinValue;
        private readonly string name;
        private readonly string mount;
        /// <summary>
        /// Each set belongs to one crop factor; calibration elements parsed from XML go into the
        /// most recently declared set.
        /// </summary>
        private readonly List<LensCalibrationSet> calibrations = new List<LensCalibrationSet>();

        /// <summary>
        /// Creates a lens with no calibrations; MinFocal stays at double.MaxValue and MaxFocal at
        /// double.MinValue until a parsed calibration or Merge narrows them to real values.
        /// </summary>
        public LensfunLens(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Appends the other lens's set objects as they are and widens the focal range to cover
        /// both lenses. A crop factor present in both lenses then appears as two separate sets.
        /// </summary>
        public void Merge(LensfunLens other)
        {
            Calibrations.AddRange(other.Calibrations);
            MinFocal = Math.Min(MinFocal, other.MinFocal);
            MaxFocal = Math.Max(MaxFocal, other.MaxFocal);
        }

        public double MinFocal
        {
            get => minFocal;
            set => minFocal = value;
        }

        public double MaxFocal
        {
            get => maxFocal;
            set => maxFocal = value;
        }

        /// <summary>
        /// Parses a lens element's children in document order. Each calibration element is applied
        /// to the set created by the most recent cropfactor element, so one must appear before any
        /// calibration. Every distortion, TCA or vignetting entry also widens MinFocal and
        /// MaxFocal, which later scale focal differences in __vignetting_dist.
        /// </summary>
        public LensfunLens(XmlNode root)
        {
            LensCalibrationSet currentSet = null;
            if (root.HasChildNodes)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "model")
                    {
                        // Only a model element without attributes sets the name; if several
                        // qualify, the last one wins.
                        if (node.Attributes.Count == 0)
                        {
                            name = node.InnerText;
                        }
                    }
                    else if (node.Name == "maker")
                    {
                        Maker = node.InnerText;
                    }
                    else if (node.Name == "mount")
                    {
                        mount = node.InnerText;
                    }
                    else if (node.Name == "cropfactor")
                    {
                        if (double.TryParse(node.InnerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double val))
                        {
                            // A crop factor that fails to parse creates no set, so the
                            // calibrations that follow go to the previous set.
                            currentSet = new LensCalibrationSet(val);
                            calibrations.Add(currentSet);
                        }
                    }
                    else if (node.Name == "calibration" && node.HasChildNodes)
                    {
                        foreach (XmlNode node2 in node.ChildNodes)
                        {
                            if (node2.Name == "distortion")
                            {
                                var x = new LensCalibDistortion(node2);
                                minFocal = Math.Min(minFocal, x.FocalLength);
                                maxFocal = Math.Max(maxFocal, x.FocalLength);
                                currentSet.Add(x);
                            }
                            else if (node2.Name == "tca")
                            {
                                var x = new LensCalibTCA(node2);
                                minFocal = Math.Min(minFocal, x.FocalLength);
                                maxFocal = Math.Max(maxFocal, x.FocalLength);
                                currentSet.Add(x);
                            }
                            else if (node2.Name == "vignetting")
                            {
                                var x = new LensCalibVignetting(node2);
                                minFocal = Math.Min(minFocal, x.FocalLength);
                                maxFocal = Math.Max(maxFocal, x.FocalLength);
                                currentSet.Add(x);
                            }
                        }
                    }
                }
            }
        }

        public string Name => name;

        public string Mount => mount;

        public List<LensCalibrationSet> Calibrations => calibrations;

        private string maker;

        public string Maker
        {
            get => maker;
            private set => maker = value;
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Picks the set whose crop factor is closest to, or slightly above, the requested crop:
        /// the ratio crop / CropFactor must be at least 0.96, and the smallest such ratio wins,
        /// with ties keeping the earlier set. For crop 1.5 with sets at 1.0 and 1.53, the ratios
        /// are 1.5 and about 0.98, so 1.53 is chosen. A set at 1.6 gives 0.9375 and is rejected.
        /// </summary>
        public bool TryGetClosestCalibSet(double crop, out LensCalibrationSet calibSet)
        {
            calibSet = null;
            var mindelta = double.MaxValue;
            foreach (var x in Calibrations)
            {
                var delta = crop / x.CropFactor;
                if (delta >= 0.96 && delta < mindelta)
                {
                    mindelta = delta;
                    calibSet = x;
                }
            }
            return calibSet != null;
        }

        /// <summary>
        /// Give the distance between a lens calibration and the given parameter
        /// </summary>
        /// <param name="x">the target lens calibration</param>
        /// <param name="focal">requesting focal</param>
        /// <param name="aperture">requesting aperture</param>
        /// <param name="distance">requesting distance</param>
        public double __vignetting_dist(LensCalibVignetting x, double focal, double aperture, double distance)
        {
            /* convert to scaled value (ie 0..1) */
            double xfocal = focal - MinFocal;
            // Both focal lengths are mapped onto the lens's MinFocal to MaxFocal range; when that
            // range is zero, the raw millimetre differences are used unscaled.
            double xa = x.FocalLength - MinFocal;

            var xd = MaxFocal - MinFocal;
            if (xd != 0)
            {
                xfocal /= xd;
                xa /= xd;
            }

            /* we scale all values in range 0..0.5 so aperture 10
             * is same distance from 20 than 40 (4/10 == 4/20-4/40)*/
            double af = 4.0 / aperture;
            // Aperture enters as a reciprocal. With focal on 18 to 55 mm, a request for 35 mm at
            // f/8 against a calibration at 24 mm, f/4 and equal distance gives 0.459 against 0.162
            // for focal and 0.5 against 1.0 for aperture. The result is sqrt(0.297^2 + 0.5^2),
            // about 0.58.
            double aa = 4.0 / x.Aperture;

            // For distances above one unit the scaled distance stays below 0.1, so distance
            // usually weighs far less than focal or aperture.
            double xdist = 0.1 / distance;
            double xda = 0.1 / x.Distance;

            return Math.Sqrt(
                MathHelper.Square(xa - xfocal) +
                MathHelper.Square(aa - af) +
                MathHelper.Square(xda - xdist));
        }

        /// <summary>
        /// Compute vignetting scales depending on models.
        /// </summary>
        /// <param name="model">requesting model</param>
        /// <param name="index">requesting index</param>
        public void __vignetting_scales(double[] values, VignettingModel model, int index)
        {
            // Rewrites each entry in place into the factor applied to coefficient index. PA sets
            // every factor to 1, which makes the blend in TryGetVignetting a plain weighted
            // average; any model not listed leaves the values untouched.
            switch (model)
            {
                case VignettingModel.PA:
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] = 1.0;
                    }
                    break;
                case VignettingModel.ACM:
                    {
                        /*
                         * R   and   r
                         *  g         a
                         *
                         * g = ( 1 + k1 r^2 + k2 r^4 + k3 r^6)^-2
                         *
                         *
                         * u'= a((k1+1)u+k2u^3+k3u^5)/(k1+k2u^2+k3u^4+1)
                         *
                         * we should request grad = 0, so we have:
                         * k1u' = -2k2u - 3k3u^2
                         * k2u' = -k1/2 - 3k3u/2
                         * k3u' = (-k1u - k2u^2)/2
                         */
                        var r = 2.0 * (index + 1);
                        // ACM turns a focal length f into 1 / f^(2(index + 1)); for index 0 and f
                        // = 50 that is 1 / 2500, so higher coefficients are scaled by higher
                        // powers of the focal length.
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = 1.0 / Math.Pow(values[i], r);
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Compute distortion scales depending on models.
        /// </summary>
        /// <param name="model">requesting model</param>
        /// <param name="index">requesting index</param>
        public void __distortion_scales(double[] values, LfDistortionModel model, int index)
        {
            // Poly3, Poly5, Fov1 and PtLens keep the given values unchanged, as does any model not
            // listed.
            switch (model)
            {
                case LfDistortionModel.Poly3:
                case LfDistortionModel.Poly5:
                case LfDistortionModel.Fov1:
                case LfDistortionModel.PtLens:
                    break;
                case LfDistortionModel.ACM:
                    // Dividing v by v^r leaves v^(1 - r), with r equal to 2, 4 and 6 for indices 0
                    // to 2. From index 3 on, r is 1, which reduces any nonzero value to 1.
                    var r = (index < 3) ? 2.0 * (index + 1) : 1.0;
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] /= Math.Pow(values[i], r);
                    }
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Compute tca scales depending on models.
        /// </summary>
        /// <param name="model">requesting model</param>
        /// <param name="index">requesting index</param>
        public void __tca_scales(double[] values, TCAModel model, int index)
        {
            switch (model)
            {
                case TCAModel.Linear:
                case TCAModel.Poly3:
                    // Linear and Poly3 set the factors to 1 only for indices 0 and 1; higher
                    // indices keep the values passed in.
                    if (index < 2)
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            values[i] = 1.0;
                        }
                    }
                    break;
                case TCAModel.ACM:
                    // Integer division pairs the indices: r is 2 for indices 2 and 3, 4 for 4 and
                    // 5, 6 for 6 and 7, and 1 otherwise. Each value v then becomes v^(1 - r).
                    var r = (index > 1 && index < 8) ? 2 * (index / 2) : 1.0;
                    for (int i = 0; i < values.Length; i++)
                    {
                        values[i] /= Math.Pow(values[i], r);
                    }
                    break;
            }
        }


        /// <summary>
        /// Interpolate vignetting values for the targeted params.
        /// </summary>
        /// <param name="crop">target crop factor</param>
        /// <param name="focal">target focal</param>
        /// <param name="aperture">target aperture</param>
        /// <param name="distance">target distance</param>
        /// <param name="result">the interpolation result</param>
        public bool TryGetVignetting(
            double crop,
            double focal,
            double aperture,
            double distance,
            out LensCalibVignetting result)
        {
            // Only the set chosen by crop factor is searched; with no qualifying set, or no
            // vignetting entries in it, the query fails with a null result.
            if (!TryGetClosestCalibSet(crop, out LensCalibrationSet set) || !set.HasVignetting())
            {
                result = null;
                return false;
            }

            // The first entry fixes the model and the number of terms. A second model in the set
            // throws, and every entry needs at least as many terms as the first.
            var vignettings = set.OfType<LensCalibVignetting>().ToList();

            // Starts from zeroed terms that accumulate weighted sums and are normalised at the
            // end.
            result = new LensCalibVignetting(
                vignettings[0].Model,
                focal,
                aperture,
                distance,
                new double[vignettings[0].Terms.Length]);

            var sumWeight = 0.0;
            // Inverse-distance exponent: entries at distances 0.25 and 0.5 get weights 4^3.5 = 128
            // and 2^3.5 ≈ 11.3, so the nearer entry contributes about 92 percent.
            var interpolation_dist = 3.5;
            var minRes = double.MaxValue;

            foreach (var x in set.OfType<LensCalibVignetting>())
            {
                if (x.Model != result.Model)
                {
                    throw new InvalidOperationException("[Lensfun] lens " + Name + " has multiple vignetting models defined");
                }
                var dist = __vignetting_dist(x, focal, aperture, distance);

                /* use exact calib */
                if (dist < 0.0001)
                {
                    // The matching entry is returned as the stored object itself, so modifying the
                    // result changes the lens's calibration data.
                    result = x;
                    return true;
                }

                // minRes tracks the closest entry; if none lies within distance 1, the query
                // fails, however many farther entries contributed.
                minRes = Math.Min(minRes, dist);

                var weight = Math.Abs(1.0 / Math.Pow(dist, interpolation_dist));

                for (int i = 0; i < result.Terms.Length; i++)
                {
                    // Each coefficient is first multiplied by its model factor at the entry's own
                    // focal length.
                    var values = new double[1] { x.FocalLength };
                    __vignetting_scales(values, result.Model, i);
                    result.Terms[i] += weight * x.Terms[i] * values[0];
                }
                sumWeight += weight;
            }

            /* too far away from available calibrations */
            if (minRes > 1d)
            {
                // The out value is assigned on every path, but it is only meaningful when true is
                // returned.
                return false;
            }

            if (sumWeight > 0.0 && minRes < double.MaxValue)
            {
                // Dividing by sumWeight and by the factor at the requested focal completes the
                // blend. For ACM the result is focal^r times the weighted mean of k / f^r; for PA
                // it is the plain weighted mean.
                for (int i = 0; i < result.Terms.Length; i++)
                {
                    var values = new double[1] { focal };
                    __vignetting_scales(values, result.Model, i);
                    result.Terms[i] /= (sumWeight * values[0]);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keep the two closest calibrations below and above the requested focal.
        /// </summary>
        private int InsertClosest(LensCalib[] calibs, double[] deltas, double delta, LensCalib calib)
        {
            // delta is the requested focal minus the calibration focal, so a negative delta marks
            // a calibration above the request. Slot 1 keeps the nearest calibration above and slot
            // 0 the next one. The starting values in deltas let the first candidate on each side
            // always enter. The return value is the slot written, or -1 when the candidate is
            // farther than both already kept on its side.
            if (delta < 0.0)
            {
                if (delta > deltas[1])
                {
                    deltas[0] = deltas[1];
                    deltas[1] = delta;
                    calibs[0] = calibs[1];
                    calibs[1] = calib;
                    return 1;
                }
                if (delta > deltas[0])
                {
                    deltas[0] = delta;
                    calibs[0] = calib;
                    return 0;
                }
            }
            else
            {
                // Non-negative deltas fill the lower side: a newcomer nearer than slot 2 pushes
                // the old nearest into slot 3, keeping each side ordered outward from the request.
                if (delta < deltas[2])
                {
                    deltas[3] = deltas[2];
                    deltas[2] = delta;
                    calibs[3] = calibs[2];
                    calibs[2] = calib;
                    return 2;
                }
                if (delta < deltas[3])
                {
                    deltas[3] = delta;
                    calibs[3] = calib;
                    return 3;
                }
            }
            return -1;
        }
        
        /// <summary>
        /// Interpolate distortion values for the targeted params.
        /// </summary>
        /// <param name="crop">target crop factor</param>
        /// <param name="focal">target focal</param>
        /// <param name="res">the interpolation result</param>
        public bool InterpolateDistortion(double crop, double focal, out LensCalibDistortion res)
        {
            // Searches only the set picked by crop factor and fails with null when that set has no
            // distortion entries.
            if (!TryGetClosestCalibSet(crop, out LensCalibrationSet set) || !set.HasDistortion())
            {
                res = null;
                return false;
            }

            var distortions = set.OfType<LensCalibDistortion>().ToList();

            // The starting model drives the filtering below: if it is None, the first entry with a
            // real model fixes it, and entries of other models are skipped.
            res = new LensCalibDistortion(
                distortions[0].Model,
                focal,
                distortions[0].A,
                distortions[0].B,
                distortions[0].C);

            var distortionsList = new LensCalibDistortion[4];
            // Slots 0 and 1 start at double.MinValue and slots 2 and 3 at double.MaxValue, so
            // InsertClosest accepts the first calibration on each side.
            var correctList = new double[4] { double.MinValue, double.MinValue, double.MaxValue, double.MaxValue };

            /* find nearest interval */
            foreach (var x in distortions)
            {
                /***
                 * If initial model is not specified, we take the first one we
                 * find in the list and filter out all others whose models are
                 * different.
                 * Note: We could return error if a target model is not specified
                 * and previous operations does not specify same models.
                 */
                if (x.Model == LfDistortionModel.None)
                {
                    continue;
                }
                else
                {
                    if (res.Model == LfDistortionModel.None)
                    {
                        res.Model = x.Model;
                    }
                    else if (x.Model != res.Model)
                    {
                        continue;
                    }
                }

                // A positive delta means the calibration lies below the requested focal length.
                var delta = focal - x.FocalLength;

                /* return exact match */
                if (delta.IsNearlyZero())
                {
                    // The stored entry itself is returned, so changes to the result reach the
                    // lens's data.
                    res = x;
                    return true;
                }

                var distortionRefs = distortionsList;
                InsertClosest(distortionRefs, correctList, delta, x);
            }

            /* missing minimal or maximal length */
            if (distortionsList[1] == null || distortionsList[2] == null)
            {
                // With calibrations on one side only, the nearest one is returned unchanged
                // instead of extrapolating; with none at all, the query fails.
                if (distortionsList[1] != null)
                {
                    res = distortionsList[1];
                }
                else if (distortionsList[2] != null)
                {
                    res = distortionsList[2];
                }
                else
                {
                    res = null;
                    return false;
                }
                return true;
            }

            /* perform a spline interpolation */
            var t = (focal - distortionsList[1].FocalLength) / (distortionsList[2].FocalLength - distortionsList[1].FocalLength);

            // t runs from 0 at slot 1 (nearest above) to 1 at slot 2 (nearest below); a request of
            // 35 mm between 50 and 24 mm gives t = (35 - 50) / (24 - 50) ≈ 0.58. Missing outer
            // neighbours are passed as double.MaxValue, so the spline uses a one-sided tangent.
            res.RealFocal = CatmullRomSpline(
                distortionsList[0]?.RealFocal ?? double.MaxValue,
                distortionsList[1].RealFocal,
                distortionsList[2].RealFocal,
                distortionsList[3]?.RealFocal ?? double.MaxValue,
                t);

            res.A = CatmullRomSpline(
                distortionsList[0]?.A ?? double.MaxValue, 
                distortionsList[1].A, 
                distortionsList[2].A,
                distortionsList[3]?.A ?? double.MaxValue,
                t);

            res.B = CatmullRomSpline(
                distortionsList[0]?.B ?? double.MaxValue, 
                distortionsList[1].B, 
                distortionsList[2].B,
                distortionsList[3]?.B ?? double.MaxValue,
                t);

            res.C = CatmullRomSpline(
                distortionsList[0]?.C ?? double.MaxValue, 
                distortionsList[1].C, 
                distortionsList[2].C,
                distortionsList[3]?.C ?? double.MaxValue,
                t);

            res.K1 = CatmullRomSpline(
                distortionsList[0]?.K1 ?? double.MaxValue,
                distortionsList[1].K1,
                distortionsList[2].K1,
                distortionsList[3]?.K1 ?? double.MaxValue,
                t);

            return true;
       }

        /// <summary>
        /// Cubic Hermite interpolation from b at t = 0 to c at t = 1, with tangents (c - a) / 2 at
        /// b and (d - b) / 2 at c. double.MaxValue marks a missing neighbour and swaps that tangent
        /// for c - b, so a real coefficient equal to double.MaxValue counts as missing. With both
        /// neighbours missing, b = 0.01, c = 0.03 and t = 0.5, the terms are 0.005 + 0.0025 + 0.015
        /// - 0.0025 = 0.02, the linear midpoint.
        /// </summary>
        private double CatmullRomSpline(double a, double b, double c, double d, double t)
        {
            /* use catmull-rom hermitian spline */
            var t2 = t * t;
            var t3 = t2 * t;

            double ca;
            if (a == double.MaxValue)
            {
                ca = c - b;
            }
            else
            {
                ca = (c - a) * 0.5;
            }

            double dc;
            if (d == double.MaxValue)
            {
                dc = c - b;
            }
            else
            {
                dc = (d - b) * 0.5;
            }

            // Hermite basis: at t = 0 only the b weight is 1 and at t = 1 only the c weight is 1,
            // so the curve passes through both inner points.
            return (2.0f * t3 - 3.0f * t2 + 1.0f) * b +
                   (t3 - 2.0f * t2 + t) * ca +
                   (-2.0f * t3 + 3.0f * t2) * c +
                   (t3 - t2) * dc;
        }

        /// <summary>
        /// Interpolate tca values for the targeted params.
        /// </summary>
        /// <param name="crop">target crop factor</param>
        /// <param name="focal">target focal</param>
        /// <param name="res">the interpolation result</param>
        public bool TryGetTCA(double crop, double focal, out LensCalibTCA res)
        {       
            // Follows the same steps as InterpolateDistortion: set selection by crop factor, model
            // filtering, exact-match return, nearest-above and nearest-below search, one-sided
            // fallback, then a spline on each of the six TCA coefficients.
            if (!TryGetClosestCalibSet(crop, out LensCalibrationSet set) || !set.HasTCA())
            {
                res = null;
                return false;
            }

            var tcas = set.OfType<LensCalibTCA>().ToList();

            res = new LensCalibTCA(
                tcas[0].Model,
                focal,
                tcas[0].BB,
                tcas[0].BR,
                tcas[0].CB,
                tcas[0].CR,
                tcas[0].VB,
                tcas[0].VR);

            var tcaList = new LensCalibTCA[4];
            var correctList = new double[4] { double.MinValue, double.MinValue, double.MaxValue, double.MaxValue };


            /* find nearest interval */
            foreach (LensCalibTCA tca in tcas)
            {
                /***
                 * If initial model is not specified, we take the first one we
                 * find in the list and filter out all others whose models are
                 * different.
                 * Note: We could return error if a target model is not specified
                 * and previous operations does not specify same models.
                 */
                if (tca.Model == TCAModel.None)
                {
                    continue;
                }
                else
                {
                    if (res.Model == TCAModel.None)
                    {
                        res.Model = tca.Model;
                    }
                    else if (tca.Model != res.Model)
                    {
                        continue;
                    }
                }

                var delta = focal - tca.FocalLength;

                /* return exact match */
                if (delta.IsNearlyZero())
                {
                    res = tca;
                    return true;
                }

                var tcaListRef = tcaList;
                InsertClosest(tcaListRef, correctList, delta, tca);
            }

            /* missing minimal or maximal length */
            if (tcaList[1] == null || tcaList[2] == null)
            {
                // Without calibrations on both sides, the single nearest one is returned as
                // stored.
                if (tcaList[1] != null)
                {
                    res = tcaList[1];
                }
                else if (tcaList[2] != null)
                {
                    res = tcaList[2];
                }
                else
                {
                    res = null;
                    return false;
                }
                return true;
            }

            /* perform a spline interpolation */
            var t = (focal - tcaList[1].FocalLength) / (tcaList[2].FocalLength - tcaList[1].FocalLength);

            // As for distortion, t is 0 at the nearest calibration above the request and 1 at the
            // nearest below.
            res.BB = CatmullRomSpline(
                tcaList[0]?.BB ?? double.MaxValue,
                tcaList[1].BB,
                tcaList[2].BB,
                tcaList[3]?.BB ?? double.MaxValue,
                t);

            res.BR = CatmullRomSpline(
                tcaList[0]?.BR ?? double.MaxValue,
                tcaList[1].BR,
                tcaList[2].BR,
                tcaList[3]?.BR ?? double.MaxValue,
                t);

            res.CB = CatmullRomSpline(
                tcaList[0]?.CB ?? double.MaxValue,
                tcaList[1].CB,
                tcaList[2].CB,
                tcaList[3]?.CB ?? double.MaxValue,
                t);

            res.CR = CatmullRomSpline(
                tcaList[0]?.CR ?? double.MaxValue,
                tcaList[1].CR,
                tcaList[2].CR,
                tcaList[3]?.CR ?? double.MaxValue,
                t);

            res.VB = CatmullRomSpline(
                tcaList[0]?.VB ?? double.MaxValue,
                tcaList[1].VB,
                tcaList[2].VB,
                tcaList[3]?.VB ?? double.MaxValue,
                t);

            res.VR = CatmullRomSpline(
                tcaList[0]?.VR ?? double.MaxValue,
                tcaList[1].VR,
                tcaList[2].VR,
                tcaList[3]?.VR ?? double.MaxValue,
                t);

            return true;
        }
    }

    /// <summary>
    /// Mount entry named by the last name child of its XML element; other children are ignored, and
    /// a missing name leaves Name null.
    /// </summary>
    public class LensfunMount
    {
        private readonly string name;

        public LensfunMount(string name)
        {
            this.name = name;
        }

        public LensfunMount(XmlNode root)
        {
            if (root.HasChildNodes)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    if (node.Name == "name")
                    {
                        name = node.InnerText;
                    }
                }
            }
        }

        public string Name => name;

        public override string ToString()
        {
            return Name;
        }
    }
}
