using System.Globalization;

namespace System.Windows
{
    /// <summary>
    /// Integer point. Its text form is "X&lt;sep&gt;Y", where the separator depends on the culture.
    /// </summary>
    public struct Int32Point : IFormattable
    {
        #region Constructors

        public Point AsPoint()
        {
            return new Point(X, Y);
        }

        #endregion

        #region Properties

        public int X { get; set; }

        public int Y { get; set; }

        #endregion

        #region Methods

        #region Operators

        /// <summary>
        /// Compares by value. The default (0,0) is equal to an explicitly built (0,0).
        /// </summary>
        public static bool operator ==(Int32Point Int32Point1, Int32Point Int32Point2)
        {
            return Int32Point1.X == Int32Point2.X && Int32Point1.Y == Int32Point2.Y;
        }

        public static bool operator !=(Int32Point Int32Point1, Int32Point Int32Point2)
        {
            return !(Int32Point1 == Int32Point2);
        }

        #endregion

        #region Static Methods

        public static bool Equals(Int32Point Int32Point1, Int32Point Int32Point2)
        {
            if (Int32Point1.X.Equals(Int32Point2.X))
                return Int32Point1.Y.Equals(Int32Point2.Y);
            else
                return false;
        }

        #endregion

        #region Object Methods

        public override bool Equals(object o)
        {
            if ((o == null) || !(o is Int32Point))
                return false;

            Int32Point value = (Int32Point)o;
            return Equals(this, value);
        }

        public bool Equals(Int32Point value)
        {
            return Equals(this, value);
        }

        /// <summary>
        /// The XOR hash is symmetric, so (a,b) and (b,a) always collide. Swapping X and Y never
        /// changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return X.GetHashCode() ^ Y.GetHashCode();
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Parse -- returns an instance converted from the provided string using
        /// the invariant culture
        /// <param name="source"> string with Point data </param>
        /// </summary>
        public static Int32Point Parse(string source)
        {
            // Parsing always uses the invariant culture, whatever culture ToString was called
            // with. Text written under a culture with another list separator may not parse back.
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            TokenizerHelper2 th = new TokenizerHelper2(source, formatProvider);

            // Requires exactly two integer tokens. The trailing LastTokenRequired check rejects
            // any extra token.
            Int32Point result = new Int32Point(
                Convert.ToInt32(th.NextTokenRequired(), formatProvider),
                Convert.ToInt32(th.NextTokenRequired(), formatProvider));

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

            // Index 0 is the separator and indices 1 and 2 are the coordinates. For example, X=3,
            // Y=-4 under the invariant culture gives "3,-4".
            return string.Format(provider,
                                    "{1:" + format + "}{0}{2:" + format + "}",
                                    separator,
                                    X, Y);
        }

        #endregion

        #endregion

        #region Constructors

        public Int32Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        #endregion

        #region General

        public void Offset(int offsetX, int offsetY)
        {
            X += offsetX;
            Y += offsetY;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Integer addition here is unchecked, so it wraps silently on overflow.
        /// </summary>
        public static Int32Point operator +(Int32Point point, Int32Point vector)
        {
            return new Int32Point(point.X + vector.X, point.Y + vector.Y);
        }

        public static Int32Point Add(Int32Point point, Int32Point vector)
        {
            return new Int32Point(point.X + vector.X, point.Y + vector.Y);
        }

        public static Int32Point operator -(Int32Point point, Int32Point vector)
        {
            return new Int32Point(point.X - vector.X, point.Y - vector.Y);
        }

        public static Int32Point Subtract(Int32Point point, Int32Point vector)
        {
            return new Int32Point(point.X - vector.X, point.Y - vector.Y);
        }

        #endregion

        public static Int32Point Min(Int32Point point, Int32Point vector)
        {
            return new Int32Point(Math.Min(point.X, vector.X), Math.Min(point.Y, vector.Y));
        }

        public static Int32Point Max(Int32Point point, Int32Point vector)
        {
            return new Int32Point(Math.Max(point.X, vector.X), Math.Max(point.Y, vector.Y));
        }
    }
}
