/*
 * Tests for Rational: parsing of "n/d" text, sign normalisation, arithmetic, comparison,
 * zero-denominator values and the "SS" and "D3" formats. Each test builds values directly and
 * checks numerator, denominator, double value or formatted text.
 */
using System;
using System.Globalization;
using Xunit;

namespace Program.Tests.Maths
{
    // Rational carries EXIF values such as exposure times (1/250) through the imaging engine.
    public class RationalTests
    {
        [Fact]
        public void ExposureTimeParsesAndFormats()
        {
            Rational exposure = Rational.Parse("1/250");

            Assert.Equal(1, exposure.Numerator);
            Assert.Equal(250, exposure.Denominator);
            Assert.Equal("1/250", exposure.ToString("SS"));
            // 3/1000 is shown with numerator 1: 1000 / 3 ≈ 333.3 gives 1/333.
            Assert.Equal("1/333", new Rational(3, 1000).ToString("SS"));
            // Infinity has no "SS" form, so ToString returns null rather than text.
            Assert.Null(Rational.PositiveInfinity.ToString("SS"));
        }

        [Fact]
        public void SignMovesToTheNumerator()
        {
            Rational r = new Rational(3, -4);

            Assert.Equal(-3, r.Numerator);
            Assert.Equal(4, r.Denominator);
            Assert.Equal(-1, Rational.NegativeInfinity.Numerator);
            Assert.Equal(1, Rational.PositiveInfinity.Numerator);
        }

        [Fact]
        public void AdditionUsesTheCommonDenominator()
        {
            Rational sum = new Rational(1, 4) + new Rational(1, 6);

            // 1/4 + 1/6 = 3/12 + 2/12 = 5/12.
            Assert.Equal(5.0 / 12.0, sum.ToDouble(), 10);
            Assert.Equal(new Rational(1, 4), new Rational(1, 4) + Rational.Zero);
            // 1000000000 * 1000 would overflow int before the division by 1000.
            Assert.Equal(1000000.001, (new Rational(1000000000, 1000) + new Rational(1, 1000)).ToDouble(), 6);
            // Subtraction takes the same large-value path as addition: 1000000 - 0.001.
            Assert.Equal(999999.999, (new Rational(1000000000, 1000) - new Rational(1, 1000)).ToDouble(), 6);
        }

        [Fact]
        public void ZeroIsARealZero()
        {
            Assert.True(new Rational(0, 1) == Rational.Zero);
            // A difference of equal values must equal Zero under ==, not only as a double.
            Assert.True(new Rational(1, 4) - new Rational(1, 4) == Rational.Zero);
            Assert.True(Rational.Zero < Rational.One);
        }

        [Fact]
        public void ZeroDenominatorValuesStaySpecial()
        {
            // Sums and Simplify keep infinities; opposite infinities are indeterminate.
            Assert.True(Rational.Equals(Rational.PositiveInfinity, Rational.PositiveInfinity + new Rational(1, 2)));
            Assert.True(Rational.Equals(Rational.NegativeInfinity, new Rational(1, 2) - Rational.PositiveInfinity));
            Assert.True(Rational.Equals(Rational.Indeterminate, Rational.PositiveInfinity + Rational.NegativeInfinity));
            Rational simplified = Rational.Simplify(Rational.PositiveInfinity);
            Assert.Equal((1, 0), (simplified.Numerator, simplified.Denominator));
            // 6/-4 is divided by 2 and its sign moved to the numerator, giving -3/2.
            simplified = Rational.Simplify(new Rational(6, -4));
            Assert.Equal((-3, 2), (simplified.Numerator, simplified.Denominator));
        }

        [Fact]
        public void ParseRejectsExtraTokens()
        {
            // Any exception is accepted; the test only requires that a third part is not ignored.
            Assert.ThrowsAny<Exception>(() => Rational.Parse("1/2/3"));
            // "D3" pads both numerator and denominator to three digits.
            Assert.Equal("001/008", new Rational(1, 8).ToString("D3", CultureInfo.InvariantCulture));
        }
    }
}
