/*
 * Holds a colour temperature and a tint and converts them to and from xy chromaticity. Both
 * directions go through CIE 1960 (u, v) and a table of 31 rows, each giving a
 * reciprocal-temperature value, a (u, v) point and the slope of a line through that point. SetXY
 * finds the pair of rows whose lines enclose a point and interpolates, and GetXY runs the same
 * interpolation backwards. Parse and the ToString methods use a two-number text form: temperature
 * first, then tint.
 */
using System;
using System.Globalization;

namespace System.Colorimetry
{
    public struct Temperature : IFormattable
    {
        internal double temperature;
        internal double tint;

        public double Temp
        {
            get { return (this.temperature); }
            set { this.temperature = value; }
        }
        public double Tint
        {
            get { return (this.tint); }
            set { this.tint = value; }
        }

        public Temperature(double temperature, double tint)
        {
            this.temperature = temperature;
            this.tint = tint;
        }

        /// <summary>
        /// Uses double ==, so a NaN field makes two values unequal, while the Equals methods use
        /// double.Equals, under which NaN equals NaN.
        /// </summary>
        public static bool operator ==(Temperature vector1, Temperature vector2)
        {
            return vector1.Temp == vector2.Temp
                && vector1.Tint == vector2.Tint;
        }

        public static bool operator !=(Temperature vector1, Temperature vector2)
        {
            return !(vector1 == vector2);
        }

        public static bool Equals(Temperature vector1, Temperature vector2)
        {
            if (vector1.Temp.Equals(vector2.Temp) == false) return (false);
            return (vector1.Tint.Equals(vector2.Tint));
        }

        public override bool Equals(object o)
        {
            if (o == null || (o is Temperature) == false)
            {
                return false;
            }

            Temperature value = (Temperature)o;
            return Temperature.Equals(this, value);
        }

        // Equals - implements value equality on Temperature
        public bool Equals(Temperature value)
        {
            return Temperature.Equals(this, value);
        }

        // override GetHashCode
        public override int GetHashCode()
        {
            // XOR is symmetric, so (5000, 10) and (10, 5000) hash the same.
            return Temp.GetHashCode() ^
                Tint.GetHashCode();
        }

        /// <summary>
        /// Exactly two numbers are taken, always read with the invariant culture whatever the
        /// caller's culture.
        /// </summary>
        public static Temperature Parse(string source)
        {
            TokenizerHelper2 th;
            string[] subStrings;
            Temperature value;

            th = new TokenizerHelper2(source, CultureInfo.InvariantCulture);

            subStrings = new string[2];

            subStrings[0] = th.NextTokenRequired();
            subStrings[1] = th.NextTokenRequired();
            value = new Temperature(
                Convert.ToDouble(subStrings[0], CultureInfo.InvariantCulture),
                Convert.ToDouble(subStrings[1], CultureInfo.InvariantCulture)
                );

            // There should be no more tokens in this string.
            th.LastTokenRequired();

            return value;
        }

        public override string ToString()
        {
            return ConvertToString(null, null);
        }

        public string ToString(IFormatProvider provider)
        {
            return ConvertToString(null, provider);
        }

        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            return ConvertToString(format, provider);
        }

        /// <summary>
        /// The format is spliced into both placeholders: "F1" gives "{1:F1}{0}{2:F1}", so
        /// temperature 6500 and tint 5 print as 6500.0, the separator, then 5.0.
        /// </summary>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            char separator = TokenizerHelper2.GetNumericListSeparator(provider);

            return String.Format(provider,
                "{1:" + format + "}{0}{2:" + format + "}",
                separator, this.temperature, this.tint);
        }

        public void SetXY(XYCoord xy)
        {
            // Convert to (u, v)
            double us = 2.0 * xy.X / (1.5 - xy.X + 6.0 * xy.Y);
            // Same as u' = 4x/(-2x+12y+3) scaled by two thirds, i.e. CIE 1960 u and v.
            double vs = 3.0 * xy.Y / (1.5 - xy.X + 6.0 * xy.Y);

            double lastDistance = 0.0;
            double lastDv = 0.0;
            double lastDu = 0.0;

            // Rows 1 to 30 are tested, and each test also reads row i-1, so row 0 serves only as
            // the lower end of the first interval.
            for (uint i = 1; i <= 30; i++)
            {
                // Unit vector along the isotemperature line
                double du = 1.0;
                double dv = XYTemp_T[i].dv;
                double len = Math.Sqrt(1.0 + dv * dv);
                du /= len;
                dv /= len;

                // Signed distance of the point from the isotemperature line
                double uu = us - XYTemp_T[i].sd2;
                double vv = vs - XYTemp_T[i].nd2;
                // Signed perpendicular distance to the row's line; the loop stops at the first row
                // where the point is on or past the line.
                double distance = -uu * dv + vv * du;

                if (distance <= 0.0 || i == 30)
                {
                    // On the last row a point still before the line is clamped to distance 0, so f
                    // becomes 0 and the result is that row: 1E6 / 600, about 1667.
                    if (distance > 0.0) distance = 0.0;
                    distance = -distance;

                    // Interval fraction
                    double f;
                    if (i == 1)
                    {
                        f = 0.0;
                    }
                    else
                    {
                        // f weights row i-1 and 1-f weights row i; a point exactly on line i gives
                        // f = 0. With distances 0.002 before and 0.006 after, f = 0.25.
                        f = distance / (lastDistance + distance);
                    }

                    // Return final correlated color temperature
                    this.temperature = 1E6 / (XYTemp_T[i - 1].r * f + XYTemp_T[i].r * (1.0 - f));

                    // Offset from the interpolated black body point
                    uu = us - (XYTemp_T[i - 1].sd2 * f + XYTemp_T[i].sd2 * (1.0 - f));
                    vv = vs - (XYTemp_T[i - 1].nd2 * f + XYTemp_T[i].nd2 * (1.0 - f));

                    // Blend the line directions
                    du = du * (1.0 - f) + lastDu * f;
                    // The direction is blended with the same weights and renormalised, and the
                    // tint is the offset projected on it, then scaled by TINT_CALC_A.
                    dv = dv * (1.0 - f) + lastDv * f;
                    len = Math.Sqrt(du * du + dv * dv);
                    du /= len;
                    dv /= len;

                    this.tint = (uu * du + vv * dv) * TINT_CALC_A;
                    return;
                }

                // Kept so the next row can interpolate back to this one.
                lastDistance = distance;
                lastDu = du;
                lastDv = dv;
            }
        }

        /// <summary>
        /// Inverse of SetXY: temperature 5000 gives r = 200, the first row above is r = 225 at
        /// index 15, so i = 14 and f = (225-200)/(225-200) = 1, landing exactly on row 14 before
        /// the tint offset.
        /// </summary>
        public XYCoord GetXY()
        {
            XYCoord xy = new XYCoord();

            // Unconvert from "USER" units
            double r = 1E6 / (this.temperature);

            // Unconvert the tint
            double ya_ = this.tint * (1.0f / TINT_CALC_A);

            // Per sample loop
            for (uint i = 0; i <= 29; i++)
            {
                // Rows must ascend in r for this search; r beyond the last row, or negative r,
                // falls into the last or first interval and f leaves 0..1, extrapolating linearly.
                if (r < XYTemp_T[i + 1].r || i == 29)
                {
                    double f = (XYTemp_T[i + 1].r - r) / (XYTemp_T[i + 1].r - XYTemp_T[i].r);
                    // f weights row i and 1-f weights row i+1, the same pairing SetXY uses.
                    double u = XYTemp_T[i].sd2 * f + XYTemp_T[i + 1].sd2 * (1 - f);
                    double v = XYTemp_T[i].nd2 * f + XYTemp_T[i + 1].nd2 * (1 - f);

                    // dt = create vector
                    double dt1, dt2, dt3;
                    dt1 = 1.0f;
                    dt2 = XYTemp_T[i].dv;
                    dt3 = Math.Sqrt(1 + dt2 * dt2);
                    dt1 /= dt3;
                    dt2 /= dt3;

                    // dti = create vector
                    double dti1, dti2, dti3;
                    dti1 = 1.0f;
                    dti2 = XYTemp_T[i + 1].dv;
                    dti3 = Math.Sqrt(1 + dti2 * dti2);
                    dti1 /= dti3;
                    dti2 /= dti3;

                    // dtint - blend vectors
                    double dtint1, dtint2, dtint3;
                    // The two unit directions are blended with f and renormalised so the tint
                    // moves along the local line.
                    dtint1 = dt1 * f + dti1 * (1 - f);
                    dtint2 = dt2 * f + dti2 * (1 - f);
                    dtint3 = Math.Sqrt(dtint1 * dtint1 + dtint2 * dtint2);
                    dtint1 /= dtint3;
                    dtint2 /= dtint3;

                    // Transform fraction of tint.
                    u += dtint1 * ya_;
                    // ya_ is the tint divided by TINT_CALC_A, undoing the scaling applied in
                    // SetXY.
                    v += dtint2 * ya_;

                    // convert to view from origin as is (2)
                    xy.X = (1.5f * u) / (u - 4.0f * v + 2.0f);
                    // Converts (u, v) back to xy: x = 1.5u/(u-4v+2), y = v/(u-4v+2).
                    xy.Y = (v) / (u - 4.0f * v + 2.0f);
                    break;
                }
            }

            return xy;
        }

		#region Table

		/// <summary>
		/// r is used as 1E6 divided by temperature, sd2 and nd2 as the u and v of a point, and dv
		/// as the slope of the line through it, with direction (1, dv).
		/// </summary>
		private struct XYTemp_
        {
            public double r;
            public double sd2;
            public double nd2;
            public double dv;

            public XYTemp_(double a, double b, double c, double d)
            {
                this.r = a;
                this.sd2 = b;
                this.nd2 = c;
                this.dv = d;
            }
        }

        /// <summary>
        /// Rows are in ascending r, which both searches rely on.
        /// </summary>
        static private readonly XYTemp_[] XYTemp_T = {
												 new XYTemp_( 0, 0.18006, 0.26352, -0.24341  ),
												 new XYTemp_( 10, 0.18066, 0.26589, -0.25479  ),
												 new XYTemp_( 20, 0.18133, 0.26846, -0.26876  ),
												 new XYTemp_( 30, 0.18208, 0.27119, -0.28539  ),
												 new XYTemp_( 40, 0.18293, 0.27407, -0.30470  ),
												 new XYTemp_( 50, 0.18388, 0.27709, -0.32675  ),
												 new XYTemp_( 60, 0.18494, 0.28021, -0.35156  ),
												 new XYTemp_( 70, 0.18611, 0.28342, -0.37915  ),
												 new XYTemp_( 80, 0.18740, 0.28668, -0.40955  ),
												 new XYTemp_( 90, 0.18880, 0.28997, -0.44278  ),
												 new XYTemp_( 100, 0.19032, 0.29326, -0.47888  ),
												 new XYTemp_( 125, 0.19462, 0.30141, -0.58204  ),
												 new XYTemp_( 150, 0.19962, 0.30921, -0.70471  ),
												 new XYTemp_( 175, 0.20525, 0.31647, -0.84901  ),
												 new XYTemp_( 200, 0.21142, 0.32312, -1.01820  ),
												 new XYTemp_( 225, 0.21807, 0.32909, -1.21680  ),
												 new XYTemp_( 250, 0.22511, 0.33439, -1.45120  ),
												 new XYTemp_( 275, 0.23247, 0.33904, -1.72980  ),
												 new XYTemp_( 300, 0.24010, 0.34308, -2.06370  ),
												 new XYTemp_( 325, 0.24702, 0.34655, -2.46810  ),
												 new XYTemp_( 350, 0.25591, 0.34951, -2.96410  ),
												 new XYTemp_( 375, 0.26400, 0.35200, -3.58140  ),
												 new XYTemp_( 400, 0.27218, 0.35407, -4.36330  ),
												 new XYTemp_( 425, 0.28039, 0.35577, -5.37620  ),
												 new XYTemp_( 450, 0.28863, 0.35714, -6.72620  ),
												 new XYTemp_( 475, 0.29685, 0.35823, -8.59550  ),
												 new XYTemp_( 500, 0.30505, 0.35907, -11.32400  ),
												 new XYTemp_( 525, 0.31320, 0.35968, -15.62800  ),
												 new XYTemp_( 550, 0.32129, 0.36011, -23.32500  ),
												 new XYTemp_( 575, 0.32931, 0.36038, -40.77000  ),
												 new XYTemp_( 600, 0.33724, 0.36051, -116.45000  ),
											 };
		#endregion

		/// <summary>
		/// SetXY multiplies by this factor and GetXY divides by it, so the tint sign is flipped
		/// against the raw (u, v) offset.
		/// </summary>
		static private readonly double TINT_CALC_A = -3000.0f;
    }
}
