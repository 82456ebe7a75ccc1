/*
 * Holds four integer edge lengths (left, top, right, bottom) and offers equality, culture-aware
 * text output, side rotation, per-side min/max, and per-side comparisons in "any" and "all" forms.
 * Values are plain mutable auto-properties with no range checks, so negative sides are allowed;
 * only the Size property passes them through Int32Size, whose constructor rejects negative sums.
 * Rotation mutates the struct in place, while the Max/Min helpers return new instances.
 */
namespace System.Windows
{
    public struct Int32Thickness : IEquatable<Int32Thickness>, IFormattable
    {
        #region Properties

        internal bool IsZero
        {
            get
            {
                return (Left == 0 && Top == 0 && Right == 0 && Bottom == 0);
            }
        }

        /// <summary>
        /// The three pairwise checks together mean all four sides are equal, since Left equals Top,
        /// Right, and through Right also Bottom.
        /// </summary>
        internal bool IsUniform
        {
            get
            {
                return (Left == Top && Right == Bottom && Left == Right);
            }
        }

        public int Left { get; set; }

        public int Top { get; set; }

        public int Right { get; set; }

        public int Bottom { get; set; }

        /// <summary>
        /// Unlike Width and Height, this goes through the Int32Size constructor, which throws
        /// ArgumentException when Left + Right or Top + Bottom is negative.
        /// </summary>
        public Int32Size Size
        {
            get
            {
                return new Int32Size(Left + Right,
                                     Top + Bottom);
            }
        }

        public int Width
        {
            get
            {
                return Left + Right;
            }
        }

        public int Height
        {
            get
            {
                return Top + Bottom;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Sets every side to the same value; the implicit int conversion below relies on this.
        /// </summary>
        public Int32Thickness(int uniformLength)
        {
            Bottom = uniformLength;
            Right = uniformLength;
            Top = uniformLength;
            Left = uniformLength;
        }

        public uint AsUInt()
        {
            // Shifts bind tighter than OR, so each side is shifted into its own byte position
            // first: Left in bits 0–7, Top at 8, Right at 16, Bottom at 24. For (1, 2, 3, 4) this
            // gives 0x04030201, which is 67305985.
            return (uint)(Left | Top << 8 | Right << 16 | Bottom << 24);
        }

        public int[] ToArray()
        {
            return new[] { Left, Top, Right, Bottom };
        }

        /// <summary>
        /// Moves each side one step in the order Left, Top, Right, Bottom, with the old Left
        /// wrapping to Bottom: (1, 2, 3, 4) becomes (2, 3, 4, 1).
        /// </summary>
        private void Rotate90()
        {
            int tmp = Left;
            Left = Top;
            Top = Right;
            Right = Bottom;
            Bottom = tmp;
        }

        /// <summary>
        /// Exact inverse of Rotate90: (1, 2, 3, 4) becomes (4, 1, 2, 3), so one call of each
        /// restores the original.
        /// </summary>
        private void Rotate270()
        {
            int tmp = Bottom;
            Bottom = Right;
            Right = Top;
            Top = Left;
            Left = tmp;
        }

        /// <summary>
        /// Applies Rotate90 count times; zero or negative counts leave the value unchanged, and a
        /// count of 4 returns the original. As a struct method it changes only the instance it is
        /// called on, so calling it on a copy, such as a property's returned value, leaves the
        /// source untouched.
        /// </summary>
        public void RotateLeft(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Rotate90();
            }
        }

        /// <summary>
        /// Same looping rule as RotateLeft but with Rotate270, so RotateRight(n) undoes
        /// RotateLeft(n).
        /// </summary>
        public void RotateRight(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Rotate270();
            }
        }

        public Int32Thickness(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null or boxed value of another type fails the type test and yields false; otherwise
        /// comparison defers to the == operator.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is Int32Thickness)
            {
                Int32Thickness t = (Int32Thickness)obj;
                return this == t;
            }
            return false;
        }

        public bool Equals(Int32Thickness thickness)
        {
            return this == thickness;
        }

        /// <summary>
        /// XOR of the four side hashes; values that are equal under == always produce the same
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            return (Left.GetHashCode()) ^
                (Top.GetHashCode()) ^
                (Right.GetHashCode()) ^
                (Bottom.GetHashCode());
        }

        #region Parsing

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
            // An all-zero thickness is written as the word "Zero" rather than four numbers.
            if (IsZero)
            {
                return "Zero";
            }
            else
            {
                // Helper to get the numeric list separator for a given culture.
                char separator = TokenizerHelper2.GetNumericListSeparator(provider);

                // Index 0 is the culture's numeric list separator and indexes 1–4 are the sides,
                // each formatted with the caller's format string, giving Left, Top, Right, Bottom
                // in that order.
                return string.Format(provider,
                                     "{1:" + format + "}{0}{2:" + format + "}{0}{3:" + format + "}{0}{4:" + format + "}",
                                     separator,
                                     Left,
                                     Top,
                                     Right,
                                     Bottom);
            }
        }

        #endregion

        #region Operators

        /// <summary>
        /// Compares all four sides exactly; there is no tolerance because the values are integers.
        /// </summary>
        public static bool operator ==(Int32Thickness t1, Int32Thickness t2)
        {
            return (((t1.Left == t2.Left) &&
                     (t1.Top == t2.Top)) &&
                    ((t1.Right == t2.Right) &&
                     (t1.Bottom == t2.Bottom)));
        }

        public static bool operator !=(Int32Thickness t1, Int32Thickness t2)
        {
            return !(t1 == t2);
        }

        #endregion

        #region Support

        /// <summary>
        /// Takes the larger value for each side independently, so the result may mix sides from
        /// both inputs.
        /// </summary>
        public Int32Thickness Max(Int32Thickness other)
        {
            return new Int32Thickness(
                Math.Max(Left, other.Left), 
                     Math.Max(Top, other.Top),
                Math.Max(Right, other.Right), 
                           Math.Max(Bottom, other.Bottom));
        }

        /// <summary>
        /// Returns the single largest of the four sides; Min below returns the smallest.
        /// </summary>
        public int Max()
        {
            return Math.Max(Math.Max(Left, Top), Math.Max(Right, Bottom));
        }

        public int Min()
        {
            return Math.Min(Math.Min(Left, Top), Math.Min(Right, Bottom));
        }

        /// <summary>
        /// Raises any side below the given value up to it: (1, 5, 2, 0).Max(2) gives (2, 5, 2, 2).
        /// </summary>
        public Int32Thickness Max(int uniform)
        {
            return new Int32Thickness(
                Math.Max(Left, uniform),
                     Math.Max(Top, uniform),
                Math.Max(Right, uniform),
                           Math.Max(Bottom, uniform));
        }

        public Int32Thickness Min(Int32Thickness other)
        {
            return new Int32Thickness(
                Math.Min(Left, other.Left),
                     Math.Min(Top, other.Top),
                Math.Min(Right, other.Right),
                           Math.Min(Bottom, other.Bottom));
        }

        /// <summary>
        /// Caps every side at the given value: (1, 5, 2, 0).Min(2) gives (1, 2, 2, 0).
        /// </summary>
        public Int32Thickness Min(int uniform)
        {
            return new Int32Thickness(
                Math.Min(Left, uniform),
                     Math.Min(Top, uniform),
                Math.Min(Right, uniform),
                           Math.Min(Bottom, uniform));
        }

        #endregion

        #endregion

        #region Operators

        /// <summary>
        /// Lets a plain integer stand in for a uniform thickness, so assigning 3 yields 3 on all
        /// four sides.
        /// </summary>
        public static implicit operator Int32Thickness(int ltrb)
        {
            return new Int32Thickness(ltrb);
        }

        #endregion

        #region Comparison

        #region Any

        /// <summary>
        /// Only strictly positive sides count; a thickness made of zeros and negatives returns
        /// false.
        /// </summary>
        public bool Any()
        {
            return Left > 0 || Top > 0 || Right > 0 || Bottom > 0;
        }

        /// <summary>
        /// True only when every side is strictly positive, so a single zero side makes it false.
        /// </summary>
        public bool All()
        {
            return Left > 0 && Top > 0 && Right > 0 && Bottom > 0;
        }

        /// <summary>
        /// Each "Any" method compares matching sides (Left with Left, and so on) and is true when
        /// at least one pair meets the test.
        /// </summary>
        public bool EqualsAny(Int32Thickness right)
        {
            return Left == right.Left || Top == right.Top || Right == right.Right || Bottom == right.Bottom;
        }

        public bool NotEqualsAny(Int32Thickness right)
        {
            return Left != right.Left || Top != right.Top || Right != right.Right || Bottom != right.Bottom;
        }

        public bool LessThanAny(Int32Thickness right)
        {
            return Left < right.Left || Top < right.Top || Right < right.Right || Bottom < right.Bottom;
        }

        public bool GreaterThanAny(Int32Thickness right)
        {
            return Left > right.Left || Top > right.Top || Right > right.Right || Bottom > right.Bottom;
        }

        public bool LessThanOrEqualAny(Int32Thickness right)
        {
            return Left <= right.Left || Top <= right.Top || Right <= right.Right || Bottom <= right.Bottom;
        }

        public bool GreaterThanOrEqualAny(Int32Thickness right)
        {
            return Left >= right.Left || Top >= right.Top || Right >= right.Right || Bottom >= right.Bottom;
        }

        #endregion

        #region All

        /// <summary>
        /// Each "All" method requires the test to hold for every matching pair of sides.
        /// </summary>
        public bool EqualsAll(Int32Thickness right)
        {
            return Left == right.Left && Top == right.Top && Right == right.Right && Bottom == right.Bottom;
        }

        /// <summary>
        /// This is not the negation of EqualsAll: it needs every side to differ. For (1, 2, 3, 4)
        /// against (1, 0, 0, 0) both EqualsAll and NotEqualsAll return false.
        /// </summary>
        public bool NotEqualsAll(Int32Thickness right)
        {
            return Left != right.Left && Top != right.Top && Right != right.Right && Bottom != right.Bottom;
        }

        /// <summary>
        /// By De Morgan this is the exact negation of GreaterThanOrEqualAny, and LessThanAny
        /// likewise negates GreaterThanOrEqualAll.
        /// </summary>
        public bool LessThanAll(Int32Thickness right)
        {
            return Left < right.Left && Top < right.Top && Right < right.Right && Bottom < right.Bottom;
        }

        public bool GreaterThanAll(Int32Thickness right)
        {
            return Left > right.Left && Top > right.Top && Right > right.Right && Bottom > right.Bottom;
        }

        public bool LessThanOrEqualAll(Int32Thickness right)
        {
            return Left <= right.Left && Top <= right.Top && Right <= right.Right && Bottom <= right.Bottom;
        }

        public bool GreaterThanOrEqualAll(Int32Thickness right)
        {
            return Left >= right.Left && Top >= right.Top && Right >= right.Right && Bottom >= right.Bottom;
        }

        #endregion

        #endregion
    }
}
