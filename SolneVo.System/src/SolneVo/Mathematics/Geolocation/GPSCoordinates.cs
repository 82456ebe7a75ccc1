/*
 * Holds one angle as degrees, minutes and seconds, and converts it to and from decimal degrees,
 * degrees with decimal minutes, and text. The constructors split a decimal value into parts.
 * TryParse reads strings such as 12°30'45" N, 12 30.75 S or -12.5125 and folds a hemisphere letter
 * into the sign. The ToString overloads write the DMS, DMM or DD forms back out. The sign sits on
 * Degrees, or on Minutes and Seconds when Degrees is 0; the decimal constructors, TryParse and
 * TotalDegrees all keep to this.
 */
using System;
using System.Globalization;

namespace SolneVo.Mathematics.Geolocation
{
    /// <summary>
    /// Provides functionality for parsing and managing GPS data coordinates.
    /// </summary>
    public struct GPSCoordinates
    {
        #region Properties

        public int Degrees { get; set; }
        public int Minutes { get; set; }
        public double Seconds { get; set; }

        /// <summary>
        /// The sign comes from Degrees, or from Minutes and Seconds when Degrees is 0, and the parts
        /// add as magnitudes, so −12°30' gives −12.5 and 0°−30' gives −0.5.
        /// </summary>
        public double TotalDegrees => (Degrees < 0 || (Degrees == 0 && (Minutes < 0 || Seconds < 0)) ? -1 : 1) * (Math.Abs(Degrees) + (Math.Abs(Minutes) / 60.0) + (Math.Abs(Seconds) / 3600.0));
        /// <summary>
        /// Adds Seconds as a fraction of a minute, keeps their signs and leaves Degrees out, so
        /// 12°30'45" gives 30.75. The DMM output is built from this value.
        /// </summary>
        public double TotalMinutes => Minutes + (Seconds / 60.0);

        #endregion

        #region Constructors

        /// <summary>
        /// Degrees truncates toward zero. Minutes and seconds come from the absolute fraction and
        /// stay non-negative: 12.5125 gives 12°30'45". Below one degree they keep the sign, which
        /// Degrees 0 cannot hold: −0.5 gives 0°−30'.
        /// </summary>
        public GPSCoordinates(double degrees) : this()
        {
            Degrees = (int)degrees;
            degrees = (Degrees == 0 ? degrees : Math.Abs(degrees) - Math.Abs(Degrees)) * 60;
            Minutes = (int)degrees;
            // Seconds keep the remainder unrounded, along with any floating-point error from the
            // subtraction; the ToString forms round it to five decimals.
            Seconds = (degrees - Minutes) * 60;
        }

        /// <summary>
        /// Truncates minutes toward zero and turns the rest into seconds: (12, 30.75) gives
        /// 12°30'45", and (0, −30.5) gives 0°−30'−30". The sign stays on both parts, as
        /// TotalDegrees expects.
        /// </summary>
        public GPSCoordinates(int degrees, double minutes) : this()
        {
            Degrees = degrees;
            Minutes = (int)minutes;
            Seconds = (minutes - Minutes) * 60;
        }

        /// <summary>
        /// Stores the parts exactly as given, with no range or sign check, so Minutes of 75 or
        /// mixed signs stay as passed.
        /// </summary>
        public GPSCoordinates(int degrees, int minutes, double seconds)
        {
            Degrees = degrees;
            Minutes = minutes;
            Seconds = seconds;
        }

        #endregion

        #region Parse methods

        /// <summary>
        /// Returns false with a default value for null, empty or unreadable input. On success,
        /// result holds the parsed angle with the hemisphere applied as a sign.
        /// </summary>
        public static bool TryParse(string s, out GPSCoordinates result)
        {
            if (s == null)
            {
                result = new GPSCoordinates();
                return false;
            }

            s = s.Trim();

            int direction = 1;

            if (s.Length > 0)
            {
                // Convert to upper case for later string comparisons
                s = s.ToUpperInvariant();

                // Replace localized strings
                s = s.Replace("DEG", "°");
                s = s.Replace("MIN", "'");
                s = s.Replace("SEC", "\"");

                // A hemisphere letter may stand only first or last, and S or W makes the value
                // negative. A letter in the middle fails the parse, which also rejects exponent
                // forms such as 1E5, whose E sits inside.
                int j = s.IndexOfAny(new char[] { 'N', 'S', 'E', 'W' });

                if (j != -1)
                {
                    if (s[j] == 'S' || s[j] == 'W')
                        direction = -1;

                    if (j == 0)
                        s = s.Substring(1).TrimStart();
                    else if (j == s.Length - 1)
                        s = s.Substring(0, s.Length - 1).TrimEnd();
                    else
                    {
                        result = new GPSCoordinates();
                        return false;
                    }
                }
            }

            if (s.Length > 0)
            {
                // Degrees end at a degree sign or the first space and must be a whole number. So
                // 12.5°30' fails here, while a bare 12.5 falls through to the decimal branch
                // below.
                int i = s.IndexOfAny(new char[] { '°', ' ' });
                if (i != -1)
                {
                    int intDegrees;
                    if (int.TryParse(s.Substring(0, i), out intDegrees))
                    {
                        s = s.Substring(i + 1).TrimStart();
                        // Minutes end at a prime, an apostrophe or a space and must then be whole.
                        // Without such a mark the rest is read as decimal minutes, so 12 30.5
                        // parses but 12°30.5' fails.
                        i = s.IndexOfAny(new char[] { '\'', '′', ' ' });
                        if (i != -1)
                        {
                            int intMinutes;
                            if (int.TryParse(s.Substring(0, i), out intMinutes))
                            {
                                s = s.Substring(i + 1).TrimStart();
                                i = s.IndexOfAny(new char[] { '"', '″' });
                                // A seconds mark is optional but must be the last character, so
                                // 12°30'45 and 12°30'45" both parse.
                                if ((i == s.Length - 1) && (i >= 0))
                                    s = s.Substring(0, i);
                                else if (i != -1)
                                {
                                    result = new GPSCoordinates();
                                    return false;
                                }

                                double doubleSec;

                                if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleSec))
                                {
                                    // The hemisphere sign goes on Degrees, or on Minutes and
                                    // Seconds when Degrees is 0. So 0°30'0" S becomes 0°−30'−0,
                                    // and TotalDegrees reads −0.5.
                                    result = new GPSCoordinates(intDegrees * direction, intDegrees == 0 ? intMinutes * direction : intMinutes, intDegrees == 0 ? doubleSec * direction : doubleSec);
                                    return true;
                                }
                            }
                        }
                        else
                        {
                            //Degree Minutes

                            double doubleMinutes;

                            if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleMinutes))
                            {
                                result = new GPSCoordinates(intDegrees * direction, intDegrees == 0 ? doubleMinutes * direction : doubleMinutes);
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    //Degree

                    double doubleDegrees;

                    // A lone number, such as 12.5125 S, gets its sign applied and then goes
                    // through the decimal-degree constructor.
                    if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleDegrees))
                    {
                        result = new GPSCoordinates(doubleDegrees * direction);
                        return true;
                    }
                }
            }

            //can't recognize the string
            result = new GPSCoordinates();
            return false;
        }

        #endregion

        #region ToString methods

        /// <summary>
        /// DMS prints with no seconds mark, DMM as degrees, a space and decimal minutes, and DD or
        /// any other format as TotalDegrees, each with at most five decimals. For 12°30'45" this
        /// gives 12°30'45, 12 30.75 and 12.5125, and TryParse reads each of them back.
        /// </summary>
        public string ToString(string format)
        {
            if (format == "DMS")
            {
                return Degrees + "°" + Minutes + "'" + Seconds.ToString("0.#####", CultureInfo.InvariantCulture);
            }
            else if (format == "DMM")
            {
                return Degrees + " " + TotalMinutes.ToString("0.#####", CultureInfo.InvariantCulture);
            }
            else if (format == "DD")
            {
                return TotalDegrees.ToString("0.#####", CultureInfo.InvariantCulture);
            }
            else
            {
                return TotalDegrees.ToString("0.#####", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Appends a space and the given letter without checking it against the sign, so a negative
        /// value printed with S shows both.
        /// </summary>
        public string ToString(string format, char direction)
        {
            if (format == "DMS")
            {
                return Degrees + "°" + Minutes + "'" + Seconds.ToString("0.#####", CultureInfo.InvariantCulture) + " " + direction;
            }
            else if (format == "DMM")
            {
                return Degrees + " " + TotalMinutes.ToString("0.#####", CultureInfo.InvariantCulture) + " " + direction;
            }
            else if (format == "DD")
            {
                return TotalDegrees.ToString("0.#####", CultureInfo.InvariantCulture) + " " + direction;
            }
            else
            {
                return TotalDegrees.ToString("0.#####", CultureInfo.InvariantCulture) + " " + direction;
            }
        }

        /// <summary>
        /// Gives the same text as the DD format.
        /// </summary>
        public override string ToString()
        {
            return TotalDegrees.ToString("0.#####", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
