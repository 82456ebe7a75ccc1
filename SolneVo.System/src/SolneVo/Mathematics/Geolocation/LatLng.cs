/*
 * Holds a geographic coordinate as decimal-degree latitude and longitude, with text parsing and
 * formatting. TryParse first tries the degree-minute-second pattern in Expression and splits each
 * half itself. If that fails, it strips whitespace, adds a comma after a hemisphere letter when no
 * comma is present, and hands each half to GPSCoordinates. Parse instead reads two plain numbers.
 * ToString writes either two numbers joined by a list separator or, with the "dms" format,
 * degrees, minutes, seconds and hemisphere letters. Equality compares both doubles exactly.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace SolneVo.Mathematics.Geolocation
{
    /// <summary>
    /// Represents a geographical coordinate with the following format : "49°21'13.95" N, -0"57'39.88" E"
    /// </summary>
    public struct LatLng : IFormattable
    {
        /// <summary>
        /// Latitude −100 lies outside the ±90 range that TryParse accepts, so no successful parse
        /// can produce this value.
        /// </summary>
        public static readonly LatLng Invalid = new LatLng(-100, 0);
        /// <summary>
        /// Matches a latitude part ending in N or S, a comma, then a longitude part ending in E or
        /// W. Each part is degrees, °, minutes, ', optional seconds and a closing double quote.
        /// IsMatch finds the pattern anywhere in the text, so extra text around it does not stop
        /// this path.
        /// </summary>
        public static readonly Regex Expression = new Regex(@"(?:[\+-])?(([0-9][0-9])|([0-9]))[\s]*°[\s]*(([0-9][0-9])|([0-9]))'[\s]*((([0-9][0-9])|([0-9]))|((([0-9][0-9])|([0-9])).[0-9]))*""[\s]*[NS],[\s]*(?:[\+-])?(([0-9][0-9])|([0-9]))[\s]*°[\s]*(([0-9][0-9])|([0-9]))'[\s]*((([0-9][0-9])|([0-9]))|((([0-9][0-9])|([0-9])).[0-9]))*""[\s]*[EW]");

        public LatLng(double lat, double lng)
        {
            Latitude = lat;
            Longitude = lng;
        }
        public static bool TryParse(string input, out LatLng result)
        {
            // Every failure sets result to the default (0, 0), which is itself a valid position,
            // so callers must go by the return value and not by result.
            if (input == null)
            {
                result = new LatLng();
                return false;
            }

            double lat = 0.0;
            double lon = 0.0;

            // Fix the substituted degree character
            input = input.Replace("deg", "°");

            // primary regex for dms format
            if (Expression.IsMatch(input))
            {
                // Exactly one comma must separate latitude from longitude.
                string[] strs = input.Split(',');
                if (strs.Length != 2)
                {
                    result = new LatLng();
                    return false;
                }

                for (int i = 0; i < 2; i++)
                {
                    // Spaces are removed first, then the text splits on degree, minute and second
                    // marks, in straight or prime form. Example: 49°21'13.95" N gives ["49", "21",
                    // "13.95", "N"], and the fourth piece carries the hemisphere letter.
                    String[] splitted = strs[i].Replace(" ", "").Split(new[] { '°', '\'', '′', '"', '″' });
                    if (splitted.Length < 3 || splitted.Length > 4)
                    {
                        result = new LatLng();
                        return false;
                    }

                    int deg;
                    if (!Int32.TryParse(splitted[0], out deg))
                    {
                        result = new LatLng();
                        return false;
                    }

                    int minutes;
                    if (!Int32.TryParse(splitted[1], out minutes))
                    {
                        result = new LatLng();
                        return false;
                    }
                    // Minutes must be 0 to 59, and seconds at least 0 and under 60. Degrees are
                    // range-checked only after conversion.
                    if (minutes is < 0 or > 59)
                    {
                        result = new LatLng();
                        return false;
                    }

                    double seconds;
                    // Invariant culture means the decimal separator is always '.', whatever the
                    // current culture.
                    if (!Double.TryParse(splitted[2], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                    {
                        result = new LatLng();
                        return false;
                    }
                    if (seconds is < 0.0 or >= 60.0)
                    {
                        result = new LatLng();
                        return false;
                    }

                    if (i == 0)
                    {
                        // The sign comes from a leading minus on the degree text, so "-0" still
                        // counts as negative. The magnitude adds minutes/60 and seconds/3600.
                        // Example: 49°21'13.95" gives 49 + 0.35 + 0.003875 = 49.353875.
                        lat = (splitted[0].StartsWith("-") ? -1 : 1) * (Math.Abs(deg) + minutes / 60.0 + seconds / 3600.0);
                        if (splitted.Length == 4)
                        {
                            // An S negates the value just computed, and a fourth piece with
                            // neither S nor N rejects the input.
                            if (splitted[3].Contains("S"))
                                lat = -lat;
                            else if (!splitted[3].Contains("N"))
                            {
                                result = new LatLng();
                                return false;
                            }
                        }
                        // The range check runs after the hemisphere sign is applied, so it tests
                        // the final value against ±90.
                        if (lat < -90.0 || lat > 90.0)
                        {
                            result = new LatLng();
                            return false;
                        }
                    }
                    else
                    {
                        // Longitude uses the same conversion as latitude; a W negates it, and the
                        // result must fall within ±180.
                        lon = (splitted[0].StartsWith("-") ? -1 : 1) * (Math.Abs(deg) + minutes / 60.0 + seconds / 3600.0);
                        if (splitted.Length == 4)
                        {
                            if (splitted[3].Contains("W"))
                                lon = -lon;
                            else if (!splitted[3].Contains("E"))
                            {
                                result = new LatLng();
                                return false;
                            }
                        }
                        if (lon < -180.0 || lon > 180.0)
                        {
                            result = new LatLng();
                            return false;
                        }
                    }
                }

                result = new LatLng(lat, lon);
                return true;
            }
            else
            {
                // failsafe: add a ',' after 'N' or 'S'
                bool withDirection = (input.IndexOf(',') != -1);
                // If a comma is already present, it is taken as the separator, and the text goes
                // to GPSCoordinates without this rewriting.
                if (!withDirection)
                {
                    string strWithComma = "";
                    bool gap = false;
                    foreach (char c in input)
                    {
                        if (!char.IsWhiteSpace(c))
                        {
                            // Whitespace is removed in this branch, except that a gap between two
                            // digits stays as one space, the separator of "12 30.75"; lowercase n
                            // and s also count as hemisphere letters.
                            if (gap && char.IsDigit(c) && strWithComma.Length > 0 && char.IsDigit(strWithComma[^1]))
                                strWithComma += " ";
                            gap = false;
                            strWithComma += c.ToString();
                            if (c == 'S' || c == 'N' || c == 's' || c == 'n')
                            {
                                strWithComma += ",";
                                withDirection = true;
                            }
                        }
                        else
                            gap = true;
                    }
                    // Example: "49 21.5N 0 57.6E" becomes "49 21.5N,0 57.6E". A second N or S
                    // would add a second comma, which the split below rejects.
                    input = strWithComma;
                }

                // Without a comma or a hemisphere letter there is nothing to split the halves on,
                // so the input fails.
                if (withDirection)
                {
                    // DMS parsing with or without direction
                    string[] strs = input.Split(',');
                    if (strs.Length != 2)
                    {
                        result = new LatLng();
                        return false;
                    }

                    GPSCoordinates lc;
                    // Each half goes to GPSCoordinates.TryParse with its hemisphere letter still
                    // attached. The resulting TotalDegrees then gets the same ±90 and ±180 checks
                    // as the pattern path.
                    if (!GPSCoordinates.TryParse(strs[0], out lc))
                    {
                        result = new LatLng();
                        return false;
                    }

                    lat = lc.TotalDegrees;
                    if (lat < -90 || lat > 90)
                    {
                        result = new LatLng();
                        return false;
                    }

                    GPSCoordinates lo;
                    if (!GPSCoordinates.TryParse(strs[1], out lo))
                    {
                        result = new LatLng();
                        return false;
                    }

                    lon = lo.TotalDegrees;
                    if (lon < -180 || lon > 180)
                    {
                        result = new LatLng();
                        return false;
                    }

                    result = new LatLng(lat, lon);
                    return true;
                }
                else
                {
                    result = new LatLng();
                    return false;
                }
            }
        }

        #region " Properties "

        /// <summary>
        /// Latitude in decimal degrees
        /// </summary>
        public double Latitude
        {
            get;
            set;
        }

        /// <summary>
        /// Longitude in decimal degrees
        /// </summary>
        public double Longitude
        {
            get;
            set;
        }

        #endregion

        #region " Methods "

        #region implemented operators

        public static bool operator ==(LatLng pos1, LatLng pos2)
        {
            // The comparison is exact, so values that differ only by rounding are unequal. Because
            // == on double is false for NaN, a NaN coordinate is never == itself.
            return pos1.Longitude == pos2.Longitude && pos1.Latitude == pos2.Latitude;
        }

        public static bool operator !=(LatLng pos1, LatLng pos2)
        {
            return !(pos1 == pos2);
        }

        #endregion

        #region implemented static methods

        /// <summary>
        /// Uses double.Equals, which, unlike ==, treats NaN as equal to NaN, so Equals and == can
        /// disagree for NaN coordinates.
        /// </summary>
        public static bool Equals(LatLng pos1, LatLng pos2)
        {
            if (pos1.Longitude.Equals(pos2.Longitude))
                return pos1.Latitude.Equals(pos2.Latitude);
            return false;
        }

        #endregion

        #region implemented instance methods

        public override bool Equals(object o)
        {
            if (o == null || !(o is LatLng))
                return false;

            LatLng pos = (LatLng)o;
            return LatLng.Equals(this, pos);
        }

        public bool Equals(LatLng value)
        {
            return LatLng.Equals(this, value);
        }

        public override int GetHashCode()
        {
            // XORs the two hashes, so equal values hash alike, and a swapped pair such as (1, 2)
            // and (2, 1) also hashes the same.
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }

        public static LatLng Parse(string source)
        {
            TokenizerHelper2 th = new TokenizerHelper2(source, CultureInfo.InvariantCulture);
            string firstToken = th.NextTokenRequired();
            return new LatLng(
                            Convert.ToDouble(firstToken, CultureInfo.InvariantCulture),
                            Convert.ToDouble(th.NextTokenRequired(), CultureInfo.InvariantCulture));
        }

        public override string ToString()
        {
            // Passes a null format and provider, so String.Format formats both numbers with the
            // current culture.
            return ConvertToString(null, null);
        }

        /// <summary>
        /// Splits the absolute value into whole degrees, whole minutes, and seconds rounded to five
        /// decimals, and writes the sign as a hemisphere letter. Example: 49.353875 gives 49
        /// degrees; 0.353875 × 60 = 21.2325 gives 21 minutes; 0.2325 × 60 = 13.95 seconds, written
        /// 49°21'13.95" N. Zero has sign 0 and is written as N or E.
        /// </summary>
        private string Decimal2DMS(double x, bool latitude)
        {
            int sign = Math.Sign(x);
            x = Math.Abs(x);
            int iDegrees = (int)Math.Floor(x);
            x -= iDegrees;
            x *= 60.0;
            int iMinutes = (int)Math.Floor(x);
            x -= iMinutes;
            double dSeconds = x * 60.0;
            dSeconds = Math.Round(dSeconds, 5);
            if (sign < 0)
            {
                if (latitude)
                    return iDegrees + "°" + iMinutes + "'" + dSeconds.ToString(CultureInfo.InvariantCulture) + "\" S";
                else
                    return iDegrees + "°" + iMinutes + "'" + dSeconds.ToString(CultureInfo.InvariantCulture) + "\" W";
            }
            else
            {
                if (latitude)
                    return iDegrees + "°" + iMinutes + "'" + dSeconds.ToString(CultureInfo.InvariantCulture) + "\" N";
                else
                    return iDegrees + "°" + iMinutes + "'" + dSeconds.ToString(CultureInfo.InvariantCulture) + "\" E";
            }
        }

        #endregion

        #region IFormattable Members

        /// <summary>
        /// Only "dms", in any letter case, changes the output; any other format string is ignored
        /// and the default numeric form is returned.
        /// </summary>
        public string ToString(string format)
        {
            // doesn't use the NumberFormatInfo contained in CultureInfo.CurrentCulture
            if ((format != null) && (format.ToLowerInvariant() == "dms"))
            {
                // Joins latitude and longitude with ", ", each carrying its own hemisphere letter
                // and no minus sign.
                return Decimal2DMS(Latitude, true) + ", " + Decimal2DMS(Longitude, false);
            }
            return ConvertToString(null, null);
        }

        /// <summary>
        /// The provider sets the number formatting and the separator; no format string is applied.
        /// </summary>
        public string ToString(IFormatProvider provider)
        {
            // doesn't use the NumberFormatInfo contained in CultureInfo.CurrentCulture
            return ConvertToString(null, provider);
        }

        /// <summary>
        /// Only this explicit interface member passes a format through to the numbers, and "dms"
        /// gets no special handling here.
        /// </summary>
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        /// <summary>
        /// Builds a composite format in which argument 1 is latitude, 0 the separator and 2
        /// longitude, each number using format as its specifier, so the output reads latitude,
        /// separator, longitude. The separator comes from TokenizerHelper2 for the same provider. A
        /// null provider makes String.Format use the current culture.
        /// </summary>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            char numericListSeparator = TokenizerHelper2.GetNumericListSeparator(provider);
            return String.Format(provider,
                                 "{1:" + format +
                                 "}{0}{2:" + format +
                                 "}",
                                 numericListSeparator,
                                 Latitude,
                                 Longitude);
        }

        #endregion

        #endregion

    }
}
