/*
 * Describes a lens by its focal range and aperture range, each held as a pair of Rational values,
 * and builds such values from a four-value list or from free-form lens names. There are two name
 * parsers. ParseFromLensName uses regular expressions to find an f-number and an "mm" focal, then
 * rounds both to hundredths; TryParseFromLensName wraps it and reports success through IsValid.
 * TryParseFromLensName2 normalises the name, walks its tokens, and guesses which role an
 * unlabelled number plays. Equality, hashing and the ==/!= operators compare all four fields, and
 * string output lists them in the same order Parse reads them.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Lens Information (can be a prime or a zoom lens)
/// </summary>
[DebuggerDisplay("{DebuggerDisplay,nq}")]
public struct LensInfo : System.IEquatable<LensInfo>, System.IFormattable
{
    #region Init Methods

    /// <summary>
    /// Initializes a new instance of the <see cref="LensInfo"/> struct.
    /// </summary>
    /// <param name="minFocal">Minimum focal.</param>
    /// <param name="maxFocal">Maximum focal.</param>
    /// <param name="minAp">Minimum aperture.</param>
    /// <param name="maxAp">Maximum aperture.</param>
    public LensInfo(Rational minFocal, Rational maxFocal, Rational minAp, Rational maxAp)
    {
        // No ordering check is made here, so a minimum above its maximum is stored as given and
        // only IsValid reports it.
        _minFocal = minFocal;
        _maxFocal = maxFocal;
        _minAp = minAp;
        _maxAp = maxAp;
    }

    /// <summary>
    /// Constructs a <see cref="LensInfo"/> class from its string representation.
    /// </summary>
    /// <param name="source">The string representation of a <see cref="LensInfo"/> instance.</param>
    /// <returns>The <see cref="LensInfo"/> equivalent to <paramref name="source"/>.</returns>
    public static LensInfo Parse(string source)
    {
        // Reads exactly four tokens in the order min focal, max focal, min aperture, max aperture,
        // which is the order ConvertToString writes them.
        System.TokenizerHelper2 tokenizer = new System.TokenizerHelper2(source);

        string? str1 = tokenizer.NextTokenRequired();

        LensInfo instance = new LensInfo(
            Rational.Parse(str1),
            Rational.Parse(tokenizer.NextTokenRequired()),
            Rational.Parse(tokenizer.NextTokenRequired()),
            Rational.Parse(tokenizer.NextTokenRequired()));

        // Called after the fourth token, so the input is handed back to the tokenizer as finished
        // rather than silently carrying extra values.
        tokenizer.LastTokenRequired();
        return instance;
    }

    /// <summary>
    /// Try to Constructs a <see cref="LensInfo"/> class from a lens name.
    /// </summary>
    /// <param name="lensName">Name of the lens.</param>
    /// <param name="lensInfo">The lens info. or Empty lens info if failed.</param>
    /// <returns>Returns <c>true</c> if the lens name can be parsed, <c>false</c> otherwise.</returns>
    public static bool TryParseFromLensName(string lensName, out LensInfo lensInfo)
    {
        // The out value is always the parsed result, even when the method returns false; success
        // only means IsValid holds on it.
        lensInfo = ParseFromLensName(lensName);
        return lensInfo.IsValid;
    }

    /// <summary>
    /// Try to Constructs a <see cref="LensInfo"/> class from a lens name.
    /// </summary>
    /// <param name="originalLensName">Name of the lens.</param>
    /// <param name="lensInfo">The lens info. or Empty lens info if failed.</param>
    /// <returns>Returns <c>true</c> if the lens name can be parsed, <c>false</c> otherwise.</returns>
    public static bool TryParseFromLensName2(string? originalLensName, out LensInfo lensInfo)
    {
        // Starts from all-zero fields, so any part not found stays at default and HasFocal or
        // HasAperture report it missing.
        lensInfo = default;
        if (originalLensName == null)
            return false;

        // Folds spelling variants into "NNmm" and "fN" forms before tokenizing. For example, "EF
        // 24-70mm F/2.8L" becomes "ef 24-70mm f2.8l", and "50 mm" becomes "50mm".
        string lensName = originalLensName.ToLowerInvariant()
                                   .Replace("mm_", "mm ")
                                   .Replace(" mm", "mm")
                                   .Replace("mmf", "mm f")
                                   .Replace("ƒ", "f")
                                   .Replace("f/", "f")
                                   .Replace("f_", "f")
                                   // Sometimes, locale on Windows uses comma instead of dot for decimale numbers.
                                   .Replace(',', '.');
        // For these names only, underscores are turned into spaces so that the parts joined by
        // them become separate tokens.
        if (lensName.StartsWith("leica") || lensName.StartsWith("hasselblade"))
            lensName = lensName.Replace('_', ' ');

        // apFound and focalFound mark values taken from explicit "f" or "mm" tokens. needAT marks
        // an aperture guessed from a bare number, and needBT marks a guessed focal.
        bool apFound = false;
        bool focalFound = false;
        bool needAT = false; // The string sample only had one value that is ambiguous between focal or aperture.
        bool needBT = false; // The string sample only had one value that is ambiguous between focal or aperture.
        System.TokenizerHelper2 tokenizer = new System.TokenizerHelper2(lensName);

        // Stops as soon as both an explicit focal and an explicit aperture are found, so later
        // tokens cannot overwrite them. Guessed values can still be replaced by a later explicit
        // token.
        while (tokenizer.NextToken() && !(apFound && focalFound))
        {
            // mm - for focal values
            string entry = tokenizer.GetCurrentToken();

            if (entry.EndsWith("mm"))
            {
                // Strips "mm" and splits on '-'. "24-70mm" gives ["24","70"], a zoom range, while
                // "50mm" gives ["50"], a prime. A lone "mm" yields no parts and is ignored.
                string[] tmp = entry.Substring(0, entry.Length - 2).Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                if (tmp.Length == 1)
                {
                    if (double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double f))
                    {
                        Rational r = new Rational(f);
                        lensInfo.MaxFocal = r;
                        lensInfo.MinFocal = r;
                        focalFound = true;
                    }
                }
                else if (tmp.Length == 2)
                {
                    if (double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double f0) &&
                        double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double f1))
                    {
                        lensInfo.MinFocal = new Rational(f0);
                        lensInfo.MaxFocal = new Rational(f1);
                        focalFound = true;
                    }
                }
            }
            // F for Aperture
            else if (entry.StartsWith("f"))
            {
                // Keeps only the leading run of digits, dots and dashes after the "f", so "f2.8l"
                // yields "2.8" and "f3.5-5.6" yields "3.5-5.6". A word such as "fisheye" yields
                // nothing.
                entry = entry.Substring(1);

                int i = 0;
                for (; i < entry.Length && (entry[i] == '-' || entry[i] == '.' || Char.IsDigit(entry[i])); i++)
                {
                }
                if (i > 0 && i <= entry.Length)
                {
                    string[] tmp = entry.Substring(0, i).Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                    if (tmp.Length == 1)
                    {
                        if (double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double f))
                        {
                            Rational r = new Rational(f);
                            lensInfo.MaxAp = r;
                            lensInfo.MinAp = r;
                            apFound = true;
                        }
                    }
                    else if (tmp.Length == 2)
                    {
                        if (double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double f0) &&
                            double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double f1))
                        {
                            lensInfo.MinAp = new Rational(f0);
                            lensInfo.MaxAp = new Rational(f1);
                            apFound = true;
                        }
                    }
                }
            }
            // Other cases : we need to guess the focal value and/or the aperture value.
            else if (!(apFound && focalFound))
            {
                // Bare numbers are classified by the threshold 8. For "summilux 50mm 1.4", the
                // token "50mm" is an explicit focal, and "1.4" is below 8 with no aperture yet, so
                // it becomes a guessed aperture.
                string[] tmp = entry.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);

                if (tmp.Length == 1)
                {
                    if (double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double f))
                    {
                        // Once an aperture is explicit, any bare number is taken as focal.
                        // Otherwise a value of 8 or more is taken as focal.
                        if (apFound || f >= 8.0)
                        {
                            Rational r = new Rational(f);
                            lensInfo.MaxFocal = r;
                            lensInfo.MinFocal = r;
                            needBT = true;
                        }
                        else if (focalFound || f < 8.0)
                        {
                            // This branch is reached only when no aperture was found and the value
                            // is below 8, so the value is taken as an aperture.
                            Rational r = new Rational(f);
                            lensInfo.MaxAp = r;
                            lensInfo.MinAp = r;
                            needAT = true;
                        }
                    }
                }
                else if (tmp.Length == 2)
                {
                    if (double.TryParse(tmp[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double f0) &&
                        double.TryParse(tmp[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double f1))
                    {
                        // For ranges, the start decides focal when it is 8 or more. The end
                        // decides aperture only below 8, so "4-11" with nothing found yet sets
                        // neither.
                        if (apFound || f0 >= 8.0)
                        {
                            lensInfo.MinFocal = new Rational(f0);
                            lensInfo.MaxFocal = new Rational(f1);
                            needBT = true;
                        }
                        else if (focalFound || f1 < 8.0)
                        {
                            lensInfo.MinAp = new Rational(f0);
                            lensInfo.MaxAp = new Rational(f1);
                            needAT = true;
                        }
                    }
                }
            }
        }
        // Focal and aperture must each come from an explicit token or a guess, and IsValid must
        // also hold. An explicit focal with no aperture at all therefore returns false.
        if (apFound && focalFound)
            return lensInfo.IsValid || lensInfo.IsValid;
        if (focalFound && needAT)
            return lensInfo.IsValid || lensInfo.IsValid;
        if (apFound && needBT)
            return lensInfo.IsValid || lensInfo.IsValid;
        if (needBT && needAT)
            return lensInfo.IsValid || lensInfo.IsValid;

        return false;
    }

    /// <summary>
    /// These four fields are the whole state of the struct. Equality, hashing and all the range
    /// properties read only these fields.
    /// </summary>
    private Rational _minFocal;

    private Rational _maxFocal;

    private Rational _minAp;

    private Rational _maxAp;

    public static LensInfo ParseFromLensName(string lens)
    {
        // Lowercasing lets the patterns below match "F/2.8" and "MM" without case-insensitive
        // options.
        lens = lens.ToLower();

        // Cuts the name at the first whitespace followed by '&', so numbers after that point are
        // never read.
        Match match = Regex.Match(lens, @"\s&");
        if (match.Success)
            lens = lens.Remove(match.Index);

        string? ap = null, focal = null;
        double a, b = a = default;
        double e, f = e = default;
        // The lookahead requires a digit, optionally after a dot, right after "f" or "f/". This
        // way "ef 24-70mm" does not match at its "f ", and the first real f-number, such as
        // "f/2.8", is taken.
        match = Regex.Match(lens, @"(f/|f)(?=\.?\d)(((\d*\.\d*)-(\d*\.\d*))|((\d*\.\d*)-(\d*))|((\d*)-(\d*\.\d*))|((\d*)-(\d*))|(\d*\.\d*)|(\d*))");
        if (match.Success)
        {
            ap = match.Value;

            // Drops the "f" or "f/" prefix by cutting at the first digit, leaving "2.8" or
            // "3.5-5.6".
            match = Regex.Match(ap, @"\d");
            if (match.Success)
            {
                ap = ap.Substring(match.Index);

                match = Regex.Match(ap, @"-");
                if (match.Success)
                {
                    var a1 = ap.Substring(0, match.Index);
                    var b1 = ap.Substring(match.Index + 1);
                    // These parses use the invariant culture, like TryParseFromLensName2; values
                    // that fail stay 0.
                    if (double.TryParse(a1, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)) a = x;
                    if (double.TryParse(b1, NumberStyles.Float, CultureInfo.InvariantCulture, out x)) b = x;
                }
                else
                {
                    if (double.TryParse(ap, NumberStyles.Float, CultureInfo.InvariantCulture, out double x)) a = b = x;
                }
            }
        }
        // Takes the first "mm" in the name, together with any digits or a dash range directly
        // before it, such as "24-70mm".
        match = Regex.Match(lens, @"((\d*-\d*)|(\d*))mm");
        if (match.Success)
        {
            focal = match.Value;
            // Removes the trailing "mm", leaving "24-70" or "50" for the split below.
            focal = focal.Remove(focal.Length - 2);

            match = Regex.Match(focal, @"-");
            if (match.Success)
            {
                string b1 = focal.Substring(0, match.Index);
                string e1 = focal.Substring(match.Index + 1);
                // Unlike the aperture parses, these use the current culture's number format; on
                // failure, e and f stay 0.
                if (double.TryParse(b1, out double x)) e = x;
                if (double.TryParse(e1, out x)) f = x;
            }
            else
            {
                if (double.TryParse(focal, out double x)) e = f = x;
            }
        }
        // Each value is stored in hundredths, rounded. For example, 2.8 becomes 280/100 and 24
        // becomes 2400/100, and any part not found becomes 0/100.
        return new LensInfo(
            new Rational((int)Math.Round(e * 100.0), 100),
            new Rational((int)Math.Round(f * 100.0), 100),
            new Rational((int)Math.Round(a * 100.0), 100),
            new Rational((int)Math.Round(b * 100.0), 100));
    }

    #endregion Init Methods

    #region Overrides

    /// <summary>
    /// Only a boxed LensInfo can compare equal; any other type, and null, gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is LensInfo)
        {
            LensInfo lensInfo = (LensInfo)obj;
            return this == lensInfo;
        }
        return false;
    }

    public bool Equals(LensInfo thickness)
    {
        return this == thickness;
    }

    /// <summary>
    /// XOR of the four field hashes keeps equal instances at equal hashes, because == compares
    /// exactly these fields.
    /// </summary>
    public override int GetHashCode()
    {
        return _minFocal.GetHashCode()
        ^ _maxFocal.GetHashCode()
        ^ _minAp.GetHashCode()
        ^ _maxAp.GetHashCode();
    }

    public override string ToString()
    {
        return ConvertToString(null, null!);
    }

    public string ToString(IFormatProvider provider)
    {
        return ConvertToString(null, provider);
    }

    string IFormattable.ToString(string format, IFormatProvider provider)
    {
        return ConvertToString(format, provider);
    }

    internal string ConvertToString(string format, IFormatProvider provider)
    {
        // The separator comes from the provider, and the format string is applied to each of the
        // four values in turn.
        char chr = System.TokenizerHelper2.GetNumericListSeparator(provider);
        return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + "}",
            chr, _minFocal, _maxFocal, _minAp, _maxAp);
    }

    #endregion Overrides

    #region Operator Overload Methods

    /// <summary>
    /// Compares field by field using Rational's own ==, so equality follows whatever that operator
    /// treats as equal.
    /// </summary>
    public static bool operator ==(LensInfo t1, LensInfo t2) => t1._minFocal == t2._minFocal &&
    t1._maxFocal == t2._maxFocal &&
    t1._minAp == t2._minAp &&
    t1._maxAp == t2._maxAp;

    public static bool operator !=(LensInfo t1, LensInfo t2) => !(t1 == t2);

    #endregion Operator Overload Methods

    #region Private Methods

    [EditorBrowsable(EditorBrowsableState.Never)]
    private string DebuggerDisplay
    {
        get
        {
            // The checks run in order: empty, invalid, prime, fixed aperture, then full zoom. A
            // prime lens therefore shows only its minimum aperture, as in "50mm f1.4".
            if (IsEmpty)
                return $"Empty";
            if (!IsValid)
                return $"Invalid";
            if (IsPrime)
                return $"{MinFocal.ToDouble():0.##}mm f{MinAp.ToDouble():0.##}";
            if (IsFixedAperture)
                return $"{MinFocal.ToDouble():0.##}-{MaxFocal.ToDouble():0.##}mm f{MinAp.ToDouble():0.##}";
            return $"{MinFocal.ToDouble():0.##}-{MaxFocal.ToDouble():0.##}mm f{MinAp.ToDouble():0.##}-{MaxAp.ToDouble():0.##}";
        }
    }

    #endregion Private Methods

    #region Public Properties

    public Rational MinFocal { get => _minFocal; set => _minFocal = value; }

    public Rational MaxFocal { get => _maxFocal; set => _maxFocal = value; }

    public Rational MinAp { get => _minAp; set => _minAp = value; }

    public Rational MaxAp { get => _maxAp; set => _maxAp = value; }

    /// <summary>
    /// True only when all four fields are default, which is the state that TryParseFromLensName2
    /// starts from.
    /// </summary>
    public bool IsEmpty => MinFocal == default && MaxFocal == default && MinAp == default && MaxAp == default;

    /// <summary>
    /// A range counts as present only when both of its ends differ from default.
    /// </summary>
    public bool HasFocal => MinFocal != default && MaxFocal != default;
    public bool HasAperture => MinAp != default && MaxAp != default;
    public bool HasFocalAndAperture => MinFocal != default && MaxFocal != default && MinAp != default && MaxAp != default;

    public bool IsValid
    {
        get
        {
            // The local holds HasAperture. A focal range is required, and the aperture order MinAp
            // <= MaxAp is checked only when both apertures are present. For example, 70–24 focal
            // is invalid, while 24–70 with no aperture is valid.
            bool isValidFocal = HasAperture;
            if (HasFocal)
            {
                bool isMinMax = MinFocal <= MaxFocal;
                return isValidFocal ? isMinMax && MinAp <= MaxAp : isMinMax;
            }
            return false;
        }
    }

    /// <summary>
    /// All bounds are inclusive. For 24–70 with f2.8–2.8, (50, 2.8) is contained, but (50, 4.0) is
    /// not, because 4.0 exceeds MaxAp.
    /// </summary>
    public bool Contains(double focal, double aperture)
    {
        if (focal >= MinFocal.ToDouble())
            if (focal <= MaxFocal.ToDouble())
                if (aperture >= MinAp.ToDouble())
                    return (aperture <= MaxAp.ToDouble());
        return false;
    }

    /// <summary>
    /// True when the other lens's focal and aperture ranges both lie within this one's, with the
    /// ends included.
    /// </summary>
    public bool Contains(LensInfo lensInfo)
    {
        return (lensInfo.MinFocal >= MinFocal &&
                    lensInfo.MaxFocal <= MaxFocal &&
                        lensInfo.MinAp >= MinAp &&
                            lensInfo.MaxAp <= MaxAp);
    }

    /// <summary>
    /// Equal ends alone are not enough; a default focal range is never reported as a prime.
    /// </summary>
    public bool IsPrime => MinFocal == MaxFocal && MinFocal != default;

    public bool IsFixedAperture => MinAp == MaxAp && MinAp != default;

    #endregion Public Properties
}
