using System.Globalization;

namespace System.Windows
{
    public partial struct Line : IFormattable
    {
        #region Properties

        /// <summary>
        /// Start and End define both an infinite line and a direction. Distance and fraction use
        /// the full line, not the segment between the points.
        /// </summary>
        public Point Start { get; set; }
        public Point End { get; set; }

        #endregion

        #region Constructors

        public Line(Point start, Point end)
        {
            Start = start;
            End = end;
        }

        public Line(double startX, double startY, double endX, double endY)
            : this(new Point(startX, startY), new Point(endX, endY))
        {
        }

        #endregion

        #region Methods

        #region Operators

        public static bool operator ==(Line line1, Line line2)
        {
            return line1.Start == line2.Start && line1.End == line2.End;
        }

        public static bool operator !=(Line line1, Line line2)
        {
            return !(line1 == line2);
        }

        #endregion

        #region Static Methods

        public static bool Equals(Line line1, Line line2)
        {
            if (line1.Start.Equals(line2.Start))
                return line1.End.Equals(line2.End);
            else
                return false;
        }

        #endregion

        #region Object Methods

        public override bool Equals(object o)
        {
            if ((o == null) || !(o is Line))
                return false;

            Line value = (Line)o;
            return Equals(this, value);
        }

        public bool Equals(Line value)
        {
            return Equals(this, value);
        }

        public override int GetHashCode()
        {
            return Start.GetHashCode() ^ End.GetHashCode();
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Parse -- returns an instance converted from the provided string using
        /// the invariant culture
        /// <param name="source"> string with Line data </param>
        /// </summary>
        public static Line Parse(string source)
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            TokenizerHelper2 th = new TokenizerHelper2(source, formatProvider);

            // Reads four doubles as start X, start Y, end X, end Y, always in the invariant
            // culture.
            string firstToken = th.NextTokenRequired();

            Line result = new Line(
                Convert.ToDouble(firstToken, formatProvider),
                Convert.ToDouble(th.NextTokenRequired(), formatProvider),
                Convert.ToDouble(th.NextTokenRequired(), formatProvider),
                Convert.ToDouble(th.NextTokenRequired(), formatProvider));

            // There should be no more tokens in this string.
            th.LastTokenRequired();

            return result;
        }

        #endregion

        #region ToString

        /// <summary>
        /// Creates a string representation of this object based on the current culture.
        /// </summary>
        /// <returns>
        /// A string representation of this object.
        /// </returns>
        public override string ToString()
        {
            // Delegate to the internal method which implements all ToString calls.
            return ConvertToString(null /* format string */, null /* format provider */);
        }

        /// <summary>
        /// Creates a string representation of this object based on the IFormatProvider
        /// passed in.  If the provider is null, the CurrentCulture is used.
        /// </summary>
        /// <returns>
        /// A string representation of this object.
        /// </returns>
        public string ToString(IFormatProvider provider)
        {
            // Delegate to the internal method which implements all ToString calls.
            return ConvertToString(null /* format string */, provider);
        }

        /// <summary>
        /// Creates a string representation of this object based on the format string
        /// and IFormatProvider passed in.
        /// If the provider is null, the CurrentCulture is used.
        /// See the documentation for IFormattable for more information.
        /// </summary>
        /// <returns>
        /// A string representation of this object.
        /// </returns>
        string IFormattable.ToString(string format, IFormatProvider provider)
        {
            // Delegate to the internal method which implements all ToString calls.
            return ConvertToString(format, provider);
        }

        /// <summary>
        /// Creates a string representation of this object based on the format string
        /// and IFormatProvider passed in.
        /// If the provider is null, the CurrentCulture is used.
        /// See the documentation for IFormattable for more information.
        /// </summary>
        /// <returns>
        /// A string representation of this object.
        /// </returns>
        internal string ConvertToString(string format, IFormatProvider provider)
        {
            // Helper to get the numeric list separator for a given culture.
            char separator = TokenizerHelper2.GetNumericListSeparator(provider);

            return string.Format(provider,
                                 "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + "}",
                                 separator,
                                 Start.X, Start.Y, End.X, End.Y);
        }

        #endregion

        #endregion

        #region General

        /// <summary>
        /// Gets the distance of a point from the line.
        /// </summary>
        /// <param name="point">The desired point.</param>
        /// <returns></returns>
        public double GetDistanceFromPoint(Point point)
        {
            // The fraction is not clamped, so this measures distance to the infinite line. When
            // Start equals End, k is NaN and so is the distance.
            double k = GetFraction(point);

            return PointExtensions.Distance(PointExtensions.Lerp(Start, End, k), point);
        }

        /// <summary>
        /// Gets the squared distance of a point from the line.
        /// </summary>
        /// <param name="point">The desired point.</param>
        /// <returns></returns>
        public double GetSquaredDistanceFromPoint(Point point)
        {
            double k = GetFraction(point);

            return PointExtensions.DistanceSquared(PointExtensions.Lerp(Start, End, k), point);
        }

        /// <summary>
        /// Gets the fraction along the line at which a point projects onto it.
        /// </summary>
        /// <param name="point">The desired point.</param>
        /// <returns></returns>
        public double GetFraction(Point point)
        {
            // For example, Start (0,0), End (10,0) and point (5,3) give 50/100, which is 0.5.
            Vector rhs = End - Start;
            double lengthSquared = rhs.LengthSquared;
            if (!DoubleExtensions.IsZero(lengthSquared))
                return VectorExtensions.Dot(point - Start, rhs) / lengthSquared;
            else
                return Double.NaN;
        }

        #region Collision

        /// <summary>
        /// Determines the intersection point of two lines, or <c>null</c> if it doesn't exist.
        /// </summary>
        /// <param name="line">The desired line.</param>
        /// <returns></returns>
        public Point? IntersectWithLine(Line line)
        {
            // Writes each line as a·x + b·y = c and solves the pair by Cramer's rule. Parallel or
            // identical lines have a zero determinant and return null.
            double a1 = End.Y - Start.Y;
            double a2 = line.End.Y - line.Start.Y;
            double b1 = Start.X - End.X;
            double b2 = line.Start.X - line.End.X;
            double determinant = a1 * b2 - a2 * b1;
            Point? intersection = null;
            // Only an exact zero counts as parallel. Nearly parallel lines give a point very far
            // away.
            if (determinant != 0.0)
            {
                double c1 = a1 * Start.X + b1 * Start.Y;
                double c2 = a2 * line.Start.X + b2 * line.Start.Y;
                intersection = new Point((b2 * c1 - b1 * c2) / determinant, (a1 * c2 - a2 * c1) / determinant);
            }
            return intersection;
        }

        #endregion

        #endregion

        #region Operators

        public static explicit operator Segment(Line line)
        {
            return new Segment(line.Start, line.End);
        }

        #endregion
    }
}
