/*
 * Checks NumberFormatter's round trip between text in a displayed unit and values in base units:
 * font sizes in points and inches, resolutions per inch and per centimetre, unitless text in
 * percent formats, angle marks, NaN or null for empty and unreadable text, NumberBox rounding and
 * the plus sign.
 */
using System.Globalization;
using Telranix.SolneVo.Controls;
using Xunit;

namespace Program.Tests.Controls
{
    // The formatter behind NumberBox/NumberSlider and the property bar: text in a unit -> value in base units, and back.
    public class NumberFormatterTests
    {
        /// <summary>
        /// The invariant UI culture is set before the formatter is built, so the expected strings
        /// with '.' decimals hold on any machine.
        /// </summary>
        private static NumberFormatter Create(NumberFormatterEnum format)
        {
            // The formatter keeps the UI culture of the thread that creates it.
            CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
            return new NumberFormatter(format);
        }

        [Fact]
        public void FontSizeParsesPointsIntoPixelsAndFormatsThemBack()
        {
            NumberFormatter formatter = Create(NumberFormatterEnum.FontSize);

            // 12 pt × 96/72 = 16 px and 1 in = 96 px; 16 px is shown back as 12 pt.
            Assert.Equal(16.0, formatter.ParseDouble("12 pt").Value, 9);
            Assert.Equal(96.0, formatter.ParseDouble("1in").Value, 9);
            Assert.Equal("12 pt", formatter.FormatDouble(16.0));
        }

        [Fact]
        public void ResolutionConvertsBetweenInchesAndCentimetres()
        {
            // 300 ppi / 2.54 ≈ 118.11 per cm and 100 px/cm × 2.54 = 254 per inch; the per-cm value
            // is formatted to two decimals with its unit.
            Assert.Equal(300 / 2.54, Create(NumberFormatterEnum.ResolutionPpc).ParseDouble("300 ppi").Value, 9);
            Assert.Equal(254.0, Create(NumberFormatterEnum.ResolutionPpi).ParseDouble("100 px/cm").Value, 9);
            Assert.Equal("118.11 px/cm", Create(NumberFormatterEnum.ResolutionPpc).FormatDouble(300 / 2.54));
        }

        [Fact]
        public void TextWithoutUnitIsReadInTheDisplayedUnit()
        {
            NumberFormatter alpha = Create(NumberFormatterEnum.Alpha);

            // Unitless alpha text 50 is read as 50/100 × 255 = 127.5; FactorPercentage reads 150 %
            // as the factor 1.5.
            Assert.Equal(127.5, alpha.ParseDouble("50").Value, 9);
            Assert.Equal(1.5, Create(NumberFormatterEnum.FactorPercentage).ParseDouble("150 %").Value, 9);
        }

        [Fact]
        public void AngleMarksAttachWithoutSpaceAndMinutesAreSixtieths()
        {
            NumberFormatter angle = Create(NumberFormatterEnum.Angle);

            // 30 minutes is 30/60 = 0.5 degrees; 45 degrees is formatted with one decimal and the
            // degree sign right after the number.
            Assert.Equal(0.5, angle.ParseDouble("30'").Value, 9);
            Assert.Equal("45.0°", angle.FormatDouble(45.0));
        }

        [Fact]
        public void EmptyOrAutoGivesNaNAndUnreadableTextGivesNull()
        {
            NumberFormatter formatter = Create(NumberFormatterEnum.Length);

            // Text that is only spaces, or Auto, gives NaN rather than the null that unreadable
            // text gives; NaN is formatted as an empty string.
            Assert.True(double.IsNaN(formatter.ParseDouble("  ").Value));
            Assert.True(double.IsNaN(formatter.ParseDouble("Auto").Value));
            Assert.Null(formatter.ParseDouble("twelve px"));
            Assert.Equal("", formatter.FormatDouble(double.NaN));
        }

        [Fact]
        public void NumberBoxTextIsRoundedInTheDisplayedUnitWithoutTheUnit()
        {
            NumberFormatter formatter = Create(NumberFormatterEnum.FontSize);

            // 14.2222 px × 72/96 = 10.66665 pt, rounded to two decimals and shown without the
            // unit.
            Assert.Equal("10.67", formatter.FormatDoubleForNumberBox(14.2222, 2));
        }

        [Fact]
        public void SignIsAddedOnlyToPositiveValues()
        {
            NumberFormatter formatter = Create(NumberFormatterEnum.Exposure);
            // With the flag on, only positive values gain a '+'; zero gets no sign and negatives
            // keep their minus, all with two decimals and the EV unit.
            formatter.IsSignAlwaysDisplayed = true;

            Assert.Equal("+1.50 EV", formatter.FormatDouble(1.5));
            Assert.Equal("0.00 EV", formatter.FormatDouble(0.0));
            Assert.Equal("-0.50 EV", formatter.FormatDouble(-0.5));
        }
    }
}
