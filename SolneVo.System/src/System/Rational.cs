using System;
using System.Globalization;

namespace System
{
	/// <summary>
	/// Rational is a struct that stores a numerator and denominator as ints.
	/// It supports typical arithmetic operations (+, -, *, and /).
	/// </summary>
	public struct Rational : IFormattable, IComparable<Rational>
	{
		/// <summary>
		/// Not kept in lowest terms; a sign is normalised only on construction, so field setters
		/// and the properties can store any pair, including a negative denominator.
		/// </summary>
		internal int _numerator;

		internal int _denominator;

		/// <summary>
		/// Negative infinity.
		/// </summary>
		public static readonly Rational NegativeInfinity;

		/// <summary>
		/// Zero.
		/// </summary>
		public static readonly Rational Zero;

		/// <summary>
		/// One.
		/// </summary>
		public static readonly Rational One;

		/// <summary>
		/// Positive infinity.
		/// </summary>
		public static readonly Rational PositiveInfinity;

		/// <summary>
		/// Indeterminate value.
		/// </summary>
		public static readonly Rational Indeterminate;

		/// <summary>
		/// Unsigned infinity.
		/// </summary>
		public static readonly Rational UnsignedInfinity;

		/// <summary>
		/// Denominator 0 marks the special values; the numerator picks which one. Zero is (0,1).
		/// </summary>
		static Rational()
		{
			NegativeInfinity = new Rational(-1, 0);
			Zero = new Rational(0, 1);
			One = new Rational(1, 1);
			PositiveInfinity = new Rational(1, 0);
			// These numerators only tell the special values apart; CompareTo cross-multiplies, so
			// any two values with denominator 0 compare as equal to each other.
			Indeterminate = new Rational(3, 0);
			UnsignedInfinity = new Rational(2, 0);
		}

		/// <summary>
		/// Gets or sets the numerator.
		/// </summary>
		public int Numerator
		{
			get
			{
				return _numerator;
			}
			set
			{
				_numerator = value;
			}
		}

		/// <summary>
		/// Gets or sets the denominator.
		/// </summary>
		public int Denominator
		{
			get
			{
				return _denominator;
			}
			set
			{
				_denominator = value;
			}
		}

		/// <summary>
		/// IComparable(Rational), for consistency with the == and != operators.
		/// </summary>
		public int CompareTo(Rational other)
		{
			// Cross-multiplying in long avoids int overflow: 2147483647/2 against 1/3 needs
			// products near 6.4e9. This ordering is only right when both denominators are
			// positive.
			long leftProduct = (long)Numerator * (long)other.Denominator;
			long rightProduct = (long)Denominator * (long)other.Numerator;
			return leftProduct.CompareTo(rightProduct);
		}

		/// <summary>
		/// Equality operator.  Returns true iff the two Rationals are the same (invariant under
		/// equivalence).
		/// </summary>
		/// <param name="a">first Rational</param>
		/// <param name="b">right Rational</param>
		/// <returns>true iff a equals b</returns>
		public static bool operator ==(Rational a, Rational b)
		{
			// A zero numerator is tested first because CompareTo against a zero denominator gives 0
			// for any other value; so 0/0, the default value, 0/1 and 0/5 are all equal to Zero.
			if (a.Numerator == 0)
			{
				return b.Numerator == 0;
			}
			if (b.Numerator == 0)
			{
				return false;
			}
			return a.CompareTo(b) == 0;
		}

		/// <summary>
		/// Inequality operator.  Returns true iff the two Rationals are different (invariant under
		/// equivalence).
		/// </summary>
		/// <param name="a">first Rational</param>
		/// <param name="b">right Rational</param>
		/// <returns>true iff a does not equal b</returns>
		public static bool operator !=(Rational a, Rational b)
		{
			// Mirrors == so the two operators always give opposite answers.
			if (a.Numerator == 0)
			{
				return b.Numerator != 0;
			}
			if (b.Numerator == 0)
			{
				return true;
			}
			return a.CompareTo(b) != 0;
		}

		/// <summary>
		/// Less than operator (invariant under equivalence).
		/// </summary>
		/// <param name="a">first Rational</param>
		/// <param name="b">right Rational</param>
		/// <returns>true iff a less than b</returns>
		public static bool operator <(Rational a, Rational b)
		{
			return a.CompareTo(b) < 0;
		}

		/// <summary>
		/// Greater than operator (invariant under equivalence).
		/// </summary>
		/// <param name="a">first Rational</param>
		/// <param name="b">right Rational</param>
		/// <returns>true iff a greater than b</returns>
		public static bool operator >(Rational a, Rational b)
		{
			return a.CompareTo(b) > 0;
		}

		/// <summary>
		/// Less than or equal operator (invariant under equivalence).
		/// </summary>
		/// <param name="a">first Rational</param>
		/// <param name="b">right Rational</param>
		/// <returns>true iff a less than or equal to b</returns>
		public static bool operator <=(Rational a, Rational b)
		{
			return a.CompareTo(b) <= 0;
		}

		/// <summary>
		/// Greater than or equal operator (invariant under equivalence).
		/// </summary>
		/// <param name="a">first Rational</param>
		/// <param name="b">right Rational</param>
		/// <returns>true iff a greater than or equal to b</returns>
		public static bool operator >=(Rational a, Rational b)
		{
			return a.CompareTo(b) >= 0;
		}

		/// <summary>
		/// Assumes the helper returns a denominator divisible by both inputs; Add and Subtract
		/// divide it by each denominator and expect no remainder.
		/// </summary>
		private static int CommonDenominator(Rational a, Rational b)
		{
			return MathHelper.LowestCommonMultiple(a.Denominator, b.Denominator);
		}

		/// <summary>
		/// Reduce both the Numerator and the Denominator by the given factor, if possible.  Watch for
		/// sign changes.
		/// </summary>
		///<param name="factor">factor to reduce by</param>
		public void ReduceByFactor(int factor)
		{
			// Repeats while both stay divisible, so 200/400 by 2 ends at 25/50. Stops once the
			// denominator is below the factor, which stops 4/2 at 2/1 rather than going further.
			while (_numerator % factor == 0 && _denominator % factor == 0 && _denominator >= factor)
			{
				_numerator /= factor;
				_denominator /= factor;
			}
		}

		/// <summary>
		/// Any zero denominator, including the infinities and Indeterminate, converts to 0.0 rather
		/// than to infinity or NaN.
		/// </summary>
		public double ToDouble()
		{
			if (_denominator != 0)
			{
				return (double)_numerator / (double)_denominator;
			}
			return 0.0;
		}

		/// <summary>
		/// Tests whether the two Rational values are the same.
		/// </summary>
		/// <param name="Rational1">First Rational</param>
		/// <param name="Rational2">Second Rational</param>
		/// <returns>true if and only if the numerators and denominators are the same, false otherwise</returns>
		public static bool Equals(Rational Rational1, Rational Rational2)
		{
			// Field-wise comparison: 1/2 and 2/4 are not Equals, even though == reports them
			// equal.
			if (Rational1.Numerator.Equals(Rational2.Numerator))
			{
				return Rational1.Denominator.Equals(Rational2.Denominator);
			}
			return false;
		}

		/// <summary>
		/// Tests whether the instance is equal to another value.
		/// </summary>
		/// <param name="o">the value to compare with this instance</param>
		/// <returns>true if the values are equal</returns>
		public override bool Equals(object o)
		{
			if (o == null || !(o is Rational a))
			{
				return false;
			}
			return Equals(this, a);
		}

		/// <summary>
		/// Tests whether the instance is equal to another value.
		/// </summary>
		/// <param name="value">the value to compare with this instance</param>
		/// <returns>true if the values are equal</returns>
		public bool Equals(Rational value)
		{
			return Equals(this, value);
		}

		/// <summary>
		/// Computes the hash code for the instance.
		/// </summary>
		/// <returns>the hash code</returns>
		public override int GetHashCode()
		{
			// Consistent with Equals, not with ==: 1/2 and 2/4 hash differently.
			return Numerator.GetHashCode() ^ Denominator.GetHashCode();
		}

		/// <summary>
		/// Parse a source string representing a Rational.
		/// </summary>
		/// <param name="source">the input source string</param>
		/// <returns>the output Rational</returns>
		public static Rational Parse(string source)
		{
			// The tokenizer is given '/' as separator, so "1/250" yields the tokens "1" and "250";
			// a lone "5" parses as 5/1.
			TokenizerHelper2 tokenizerHelper = new TokenizerHelper2(source, '\'', '/');
			int numerator = Convert.ToInt32(tokenizerHelper.NextTokenRequired(), CultureInfo.InvariantCulture);
			int denominator = 1;
			if (tokenizerHelper.NextToken())
			{
				denominator = Convert.ToInt32(tokenizerHelper.GetCurrentToken(), CultureInfo.InvariantCulture);
			}
			Rational result = new Rational(numerator, denominator);
			// Throws if tokens are left over after the numerator and optional denominator.
			tokenizerHelper.LastTokenRequired();
			return result;
		}

		/// <summary>
		/// Convert the given Rational to its equivalent string representation.
		/// </summary>
		/// <returns>the equivalent string representation</returns>
		public override string ToString()
		{
			return ConvertToString(null, null);
		}

		/// <summary>
		/// Convert the given Rational to its equivalent string representation.
		/// </summary>
		/// <param name="provider">culture-specific format information</param>
		/// <returns>the equivalent string representation</returns>
		public string ToString(IFormatProvider provider)
		{
			return ConvertToString(null, provider);
		}

		/// <summary>
		/// Convert the given Rational to its equivalent string representation.
		/// </summary>
		/// <param name="format">The format to use</param>
		/// <returns>the equivalent string representation</returns>
		public string ToString(string format)
		{
			return ConvertToString(format, NumberFormatInfo.CurrentInfo);
		}

		/// <summary>
		/// Convert the given Rational to its equivalent string representation.
		/// </summary>
		/// <param name="format">The format to use</param>
		/// <param name="provider">culture-specific format information</param>
		/// <returns>the equivalent string representation</returns>
		public string ToString(string format, IFormatProvider provider)
		{
			return ConvertToString(format, provider);
		}

		/// <summary>
		/// Convert the given Rational to its equivalent string representation.
		/// </summary>
		/// <param name="format">The format to use</param>
		/// <param name="provider">culture-specific format information</param>
		/// <returns>the equivalent string representation</returns>
		public string ConvertToString(string format, IFormatProvider provider)
		{
			// "SS" formats an exposure time: 1/250 gives "1/250", 5/2 gives "2.5". It returns null
			// for any zero denominator.
			if (format == "SS")
			{
				if (Denominator == 0)
				{
					return null;
				}
				double seconds = ToDouble();
				if (seconds >= 1.0)
				{
					// Uses the current culture, since no provider is passed here.
					return seconds.ToString("0.#");
				}
				// Values below 1 show as 1 over the rounded reciprocal, so 3/1000 shows as
				// "1/333". Zero or negative values make this reciprocal infinite or negative.
				int reciprocal = (int)Math.Round(1.0 / seconds);
				return $"1/{reciprocal}";
			}
			// The separator returned here is discarded; '/' is always used in the output.
			TokenizerHelper2.GetNumericListSeparator(provider);
			// The format string is inserted into each placeholder as given, so ToString("D3") on
			// 1/8 gives "001/008".
			return string.Format(provider, "{1:" + format + "}{0}{2:" + format + "}", new object[3] { '/', _numerator, _denominator });
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="numerator">initial value of numerator</param>
		/// <param name="denominator">initial value of denominator</param>
		public Rational(int numerator, int denominator)
		{
			// A negative denominator negates both parts, so 3/-4 becomes -3/4; a zero denominator
			// keeps the numerator's sign, so -1/0 stays NegativeInfinity.
			if (denominator >= 0)
			{
				_numerator = numerator;
				_denominator = denominator;
			}
			else
			{
				_numerator = -numerator;
				_denominator = -denominator;
			}
			// Catches int.MinValue, whose negation overflows back to itself; if both parts are
			// still negative they are negated again.
			if (_numerator < 0 == _denominator < 0 && _denominator < 0)
			{
				_numerator = -_numerator;
				_denominator = -_denominator;
			}
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="packed">packed value: numerator in the low 32 bits, denominator in the high 32 bits</param>
		public Rational(ulong packed)
		{
			// Bit reinterpretation: a low word of 0xFFFFFFFF becomes numerator -1. No sign
			// normalisation is done, so the denominator may stay negative.
			_numerator = (int)(uint)packed;
			_denominator = (int)(uint)((packed >> 32) & 0xFFFFFFFFu);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="packed">packed value: numerator in the low 32 bits, denominator in the high 32 bits</param>
		public Rational(long packed)
		{
			// The low 32 bits become the numerator and the high 32 the denominator; (2L << 32) | 1
			// gives 1/2.
			_numerator = (int)packed;
			_denominator = (int)((packed >> 32) & 0xFFFFFFFFL);
			// Only a pair where both parts are negative is flipped; a negative denominator with a
			// positive numerator is kept as is.
			if (_numerator < 0 == _denominator < 0 && _denominator < 0)
			{
				_numerator = -_numerator;
				_denominator = -_denominator;
			}
		}

		/// <summary>
		/// Given a floating point value, compute the corresponding Rational.
		/// </summary>
		/// <param name="x">a number</param>
		public Rational(double x)
		{
			// Zero, negatives and NaN all give 0/1, because the test below is false for each of
			// them.
			_numerator = 0;
			_denominator = 1;
			if (!(x > 0.0))
			{
				return;
			}
			// Scales by 10 until the denominator reaches 10000 or x reaches a million, so 0.3333
			// becomes 3333/10000 and 2500000.0 becomes 2500000/1.
			while (_denominator < 10000)
			{
				if (x >= 1000000.0)
				{
					// Large values stop scaling early so the rounded numerator stays within int
					// range.
					_numerator = (int)(x + 0.5);
					return;
				}
				x *= 10.0;
				_denominator *= 10;
			}
			// Adding 0.5 and truncating rounds halves upward for positive x.
			_numerator = (int)(x + 0.5);
		}

		/// <summary>
		/// Given a floating point value and a denominator, compute the corresponding Rational.
		/// </summary>
		/// <param name="x">a number</param>
		/// <param name="denominator">the denominator, or 0 to pick one from the size of x</param>
		public Rational(double x, int denominator)
		{
			if (x == 0.0)
			{
				_numerator = 0;
				_denominator = 1;
				return;
			}
			// A denominator of 0 picks a scale from the size of x: 1 from 32768 up, 32768 for 1 up to
			// 32768, and 2^30 below 1, which keeps x*denominator under about 2^30 in each band.
			if (denominator == 0)
			{
				double magnitude = Math.Abs(x);
				if (magnitude >= 32768.0)
				{
					denominator = 1;
				}
				else if (magnitude >= 1.0)
				{
					// 1.5 becomes 49152/32768.
					denominator = 32768;
				}
				else
				{
					denominator = 1073741824;
				}
			}
			// Math.Round rounds halves to even. No reduction is done, so 0.5 becomes
			// 536870912/1073741824. A negative denominator passed by the caller is stored as is.
			_numerator = (int)Math.Round(x * denominator);
			_denominator = denominator;
		}

		/// <summary>
		/// Explicit conversion from an int.
		/// </summary>
		/// <param name="numerator">the int to convert</param>
		/// <returns>the equivalent Rational</returns>
		public static explicit operator Rational(int numerator)
		{
			return new Rational(numerator, 1);
		}

		/// <summary>
		/// Explicit conversion from a double.
		/// </summary>
		/// <param name="numerator">the double to convert</param>
		/// <returns>the equivalent Rational</returns>
		public static explicit operator Rational(double numerator)
		{
			return new Rational(numerator);
		}

		/// <summary>
		/// Explicit conversion from an ulong.
		/// </summary>
		/// <param name="packed">the ulong to convert</param>
		/// <returns>the equivalent Rational</returns>
		public static explicit operator Rational(ulong packed)
		{
			return new Rational(packed);
		}

		/// <summary>
		/// Explicit conversion from a long.
		/// </summary>
		/// <param name="packed">the long to convert</param>
		/// <returns>the equivalent Rational</returns>
		public static explicit operator Rational(long packed)
		{
			return new Rational(packed);
		}

		/// <summary>
		/// Addition.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a + b</returns>
		public static Rational operator +(Rational a, Rational b)
		{
			return Add(a, b);
		}

		/// <summary>
		/// Addition.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a + b</returns>
		public static Rational Add(Rational a, Rational b)
		{
			// Adding any zero value returns the other operand unchanged.
			if (b == Zero)
			{
				return a;
			}
			if (a == Zero)
			{
				return b;
			}
			// A zero denominator marks a special value: it absorbs an ordinary operand, and two
			// different special values, such as opposite infinities, give Indeterminate.
			if (a.Denominator == 0 || b.Denominator == 0)
			{
				return b.Denominator != 0 || Equals(a, b) ? a : a.Denominator != 0 ? b : Indeterminate;
			}
			int commonDenominator = CommonDenominator(a, b);
			// 1/4 + 1/6: the common denominator 12 gives 3 + 2 = 5/12. Each numerator is multiplied
			// by the common denominator over its own denominator, divided first.
			return new Rational(a.Numerator * (commonDenominator / a.Denominator) + b.Numerator * (commonDenominator / b.Denominator), commonDenominator);
		}

		/// <summary>
		/// Subtraction.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a - b</returns>
		public static Rational operator -(Rational a, Rational b)
		{
			return Subtract(a, b);
		}

		/// <summary>
		/// Subtraction.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a - b</returns>
		public static Rational Subtract(Rational a, Rational b)
		{
			if (b == Zero)
			{
				return a;
			}
			if (a == Zero)
			{
				// Negating b here flips its sign through the constructor.
				return -b;
			}
			if (a.Denominator == 0 || b.Denominator == 0)
			{
				return Add(a, -b);
			}
			int commonDenominator = CommonDenominator(a, b);
			return new Rational(a.Numerator * (commonDenominator / a.Denominator) - b.Numerator * (commonDenominator / b.Denominator), commonDenominator);
		}

		/// <summary>
		/// Negation.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <returns>-a</returns>
		public static Rational operator -(Rational a)
		{
			return Negate(a);
		}

		/// <summary>
		/// Negation.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <returns>-a</returns>
		public static Rational Negate(Rational a)
		{
			return new Rational(-a.Numerator, a.Denominator);
		}

		/// <summary>
		/// Multiplication.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a * b</returns>
		public static Rational operator *(Rational a, Rational b)
		{
			return Multiply(a, b);
		}

		/// <summary>
		/// Multiplication.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a * b</returns>
		public static Rational Multiply(Rational a, Rational b)
		{
			// Not reduced, so products grow: 1/2 * 2/3 gives 2/6. Numerators and denominators can
			// overflow int.
			return new Rational(a.Numerator * b.Numerator, a.Denominator * b.Denominator);
		}

		/// <summary>
		/// Division.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a / b</returns>
		public static Rational operator /(Rational a, Rational b)
		{
			return Divide(a, b);
		}

		/// <summary>
		/// Division.
		/// </summary>
		/// <param name="a">1st rational</param>
		/// <param name="b">2nd rational</param>
		/// <returns>a / b</returns>
		public static Rational Divide(Rational a, Rational b)
		{
			// Dividing by a value with numerator 0 gives a zero denominator, which reads as one of
			// the special values; a negative divisor numerator is moved to the numerator by the
			// constructor.
			return new Rational(a.Numerator * b.Denominator, a.Denominator * b.Numerator);
		}

		/// <summary>
		/// Simplifies this Rational in place.
		/// </summary>
		public void Simplify()
		{
			// Multiplying by the sign of the denominator makes it positive after division, so 3/-6
			// becomes -1/2, assuming the helper returns a non-negative divisor.
			int divisor = Math.Sign(_denominator) * MathHelper.GreatestCommonDivisor(_numerator, _denominator);
			// A zero numerator gives 0/1. Otherwise a zero divisor arises only from a zero
			// denominator, and the special value, such as an infinity, is kept as it is.
			if (_numerator == 0)
			{
				_numerator = 0;
				_denominator = 1;
			}
			else if (divisor != 0)
			{
				_numerator /= divisor;
				_denominator /= divisor;
			}
		}

		/// <summary>
		/// Simplify static method.
		/// </summary>
		/// <param name="rational">the Rational to simplify</param>
		/// <returns>simplified Rational</returns>
		public static Rational Simplify(Rational rational)
		{
			// Copying through the constructor normalises sign first, then reduces the copy; the
			// argument is not changed.
			Rational result = new Rational(rational.Numerator, rational.Denominator);
			result.Simplify();
			return result;
		}
	}
}
