using System.Globalization;

namespace System.Windows
{
    /// <summary>
    /// Integer size that is never negative. A negative width marks the single Empty value.
    /// </summary>
    public struct Int32Size : IFormattable
    {
        #region Private Members

        /// <summary>
        /// Empty stores int.MinValue in both fields, which is the only way a negative value gets
        /// in.
        /// </summary>
        private static readonly Int32Size _zero = CreateEmptySize();

        #endregion

        #region Constructors

        public static Int32Size Empty
        {
            get { return _zero; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Only the width is tested, because Empty is the only state with a negative width.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return width < 0;
            }
        }

        public int Width
        {
            get
            {
                return width;
            }
            // Setters reject Empty and negative values, so a size can never turn into Empty
            // through a property.
            set
            {
                if (IsEmpty)
                {
                    throw new InvalidOperationException("ExceptionStringTable.Size_CannotModifyEmptySize");
                }
                if (value < 0)
                {
                    throw new ArgumentException("ExceptionStringTable.Size_WidthCannotBeNegative");
                }
                width = value;
            }
        }

        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                if (IsEmpty)
                {
                    throw new InvalidOperationException("ExceptionStringTable.Size_CannotModifyEmptySize");
                }
                if (value < 0)
                {
                    throw new ArgumentException("ExceptionStringTable.Size_HeightCannotBeNegative");
                }
                height = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each argument is added twice, once per opposite edge. Width 10 inflated by 3 becomes 16.
        /// A result below zero collapses to Empty.
        /// </summary>
        public void Inflate(int width, int height)
        {
            if (IsEmpty)
            {
                throw new InvalidOperationException("Cannot call method on empty size");
            }
            this.width += width;
            this.width += width;
            this.height += height;
            this.height += height;
            if (this.width < 0 || this.height < 0)
            {
                this = _zero;
            }
        }

        #region Operators

        /// <summary>
        /// Compares the raw fields, so two Empty values are equal here, just as they are in Equals.
        /// </summary>
        public static bool operator ==(Int32Size size1, Int32Size size2)
        {
            return size1.Width == size2.Width && size1.Height == size2.Height;
        }

        public static bool operator !=(Int32Size size1, Int32Size size2)
        {
            return !(size1 == size2);
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Checks Empty first, so an Empty size equals only another Empty size.
        /// </summary>
        public static bool Equals(Int32Size size1, Int32Size size2)
        {
            if (size1.IsEmpty)
            {
                return size2.IsEmpty;
            }
            if (size1.Width.Equals(size2.Width))
            {
                return size1.Height.Equals(size2.Height);
            }
            return false;
        }

        #endregion

        #region Object Methods

        public override bool Equals(object o)
        {
            if ((o == null) || !(o is Int32Size))
                return false;

            Int32Size value = (Int32Size)o;
            return Equals(this, value);
        }

        public bool Equals(Int32Size value)
        {
            return Equals(this, value);
        }

        public override int GetHashCode()
        {
            // Gives Empty a fixed hash of 0, which keeps it consistent with Equals.
            if (IsEmpty)
            {
                return 0;
            }
            return Width.GetHashCode() ^ Height.GetHashCode();
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Parse -- returns an instance converted from the provided string using
        /// the invariant culture
        /// <param name="source"> string with Size data </param>
        /// </summary>
        public static Int32Size Parse(string source)
        {
            IFormatProvider formatProvider = CultureInfo.InvariantCulture;

            TokenizerHelper2 th = new TokenizerHelper2(source, formatProvider);

            string firstToken = th.NextTokenRequired();

            // The literal token "Empty" round-trips with ConvertToString. Any other input needs
            // two non-negative integers, because the constructor throws on negative values.
            Int32Size result = firstToken == "Empty" ?
                Empty :
                new Int32Size(Convert.ToInt32(firstToken, formatProvider),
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
            // Empty is written as "Empty" rather than as two int.MinValue numbers, so Parse can
            // read it back.
            if (IsEmpty)
            {
                return "Empty";
            }

            // Helper to get the numeric list separator for a given culture.
            char separator = TokenizerHelper2.GetNumericListSeparator(provider);

            return string.Format(provider,
                                 "{1:" + format + "}{0}{2:" + format + "}",
                                 separator,
                                 Width, Height);
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Negative dimensions throw. The default struct is (0,0), which is not the Empty value.
        /// </summary>
        public Int32Size(int width, int height)
        {
            if (width < 0 || height < 0)
            {
                throw new ArgumentException("ExceptionStringTable.Size_WidthAndHeightCannotBeNegative");
            }
            this.width = width;
            this.height = height;
        }

        #endregion

        #region Operators

        /// <summary>
        /// Converting Empty gives (int.MinValue, int.MinValue) and not an error.
        /// </summary>
        public static explicit operator Int32Point(Int32Size size)
        {
            return new Int32Point(size.width, size.height);
        }

        #endregion

        #region Private Methods

        private static Int32Size CreateEmptySize()
        {
            Int32Size emptySize = new Int32Size();
            emptySize.width = emptySize.height = int.MinValue;
            return emptySize;
        }

        #endregion

        private int width;
        private int height;
    }
}
