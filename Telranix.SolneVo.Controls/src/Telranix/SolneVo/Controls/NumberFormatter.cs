using System;
using System.Globalization;
using System.Threading;

namespace Telranix.SolneVo.Controls;

/// <summary>
/// Number formatter that supports the use of different units, for example distances
/// or resolutions. The active unit can be configured by changing the DisplayedUnit
/// property.
/// </summary>
public class NumberFormatter : INumberFormatterOptions, INumberFormatter,
    INumberFormatterForNumberBox
{
    /// <summary>
    /// The UI culture to use for formatting strings.
    /// </summary>
    private CultureInfo m_cultureInfo;

    /// <summary>
    /// Array of supported unit strings.
    /// </summary>
    private string[] m_unitStrings;

    /// <summary>
    /// Array of supported unit factors.
    /// </summary>
    private double[] m_unitFactors;

    /// <summary>
    /// The displayed unit (i. e. the unit used when formatting strings).
    /// The supported parameters are contained in m_unitStrings.
    /// If set to null, or not contained in m_unitStrings, the value
    /// is used without any changes when formatting the number.
    /// </summary>
    private string m_displayedUnit;

    /// <summary>
    /// Number of digits to use after the decimal point.
    /// </summary>
    private int m_fractionDigits;

    /// <summary>
    /// Minimum number of digits to use before the decimal point.
    /// If the number has less digits, they are filled with zeroes.
    /// </summary>
    private int m_integerDigits;

    /// <summary>
    /// True if the unit should be displayed.
    /// </summary>
    private bool m_isUnitDisplayed;

    /// <summary>
    /// True if the decimal point should always be displayed. If the value
    /// has no fraction, this means that at least one zero digit will be displayed.
    /// </summary>
    private bool m_isDecimalPointAlwaysDisplayed;

    /// <summary>
    /// True if the sign should always be displayed.
    /// </summary>
    private bool m_isSignAlwaysDisplayed;

    /// <summary>
    /// The number rounder that this formatter uses to round the values.
    /// </summary>
    private INumberRounder m_numberRounder;

    /// <summary>
    /// Constructor.
    /// </summary>
    public NumberFormatter()
    {
        FractionDigits = 2;
        IntegerDigits = 1;
        IsUnitDisplayed = true;

        // All constructors take the culture of the creating thread once; a later change of the
        // thread's UI culture does not affect an existing formatter.
        m_cultureInfo = Thread.CurrentThread.CurrentUICulture;
        m_unitStrings = new string[0];
        m_unitFactors = new double[0];
    }

    /// <summary>
    /// Constructor, takes the value of the unit and the factor to be used with this value.
    /// </summary>
    /// <param name="unit">The unit to use.</param>
    /// <param name="factor">The factor to multiply to the value with to get a valid value.</param>
    public NumberFormatter(string unit, double factor)
    {
        FractionDigits = 2;
        IntegerDigits = 1;
        IsUnitDisplayed = true;

        m_cultureInfo = Thread.CurrentThread.CurrentUICulture;
        m_unitStrings = new string[] { unit };
        m_unitFactors = new double[] { factor };
    }

    /// <summary>
    /// Constructor, takes the arrays of supported values.
    /// </summary>
    /// <param name="unitStrings">Array containing the supported units.</param>
    /// <param name="unitFactors">Array containing the factors to use for each supported unit.
    /// Must have the same number of elements as unitStrings.</param>
    public NumberFormatter(string[] unitStrings, double[] unitFactors)
    {
        FractionDigits = 2;
        IntegerDigits = 1;
        IsUnitDisplayed = true;

        m_cultureInfo = Thread.CurrentThread.CurrentUICulture;

        // The unit tables are looked up by shared index, so strings and factors must pair one to
        // one; arrays are kept by reference, not copied.
        if (unitStrings.Length != unitFactors.Length)
        {
            throw new ArgumentException("unitStrings.Length != unitFactors.Length");
        }

        m_unitStrings = unitStrings;
        m_unitFactors = unitFactors;
    }

    /// <summary>
    /// The displayed unit.
    /// </summary>
    public string? DisplayedUnit
    {
        get => m_displayedUnit;
        set => m_displayedUnit = value;
    }

    /// <summary>
    /// Number of digits to use after the decimal point.
    /// </summary>
    public int FractionDigits
    {
        get => m_fractionDigits;
        set => m_fractionDigits = value;
    }

    /// <summary>
    /// Minimum number of digits to use before the decimal point.
    /// If the number has less digits, they are filled with zeroes.
    /// </summary>
    public int IntegerDigits
    {
        get => m_integerDigits;
        set => m_integerDigits = value;
    }

    /// <summary>
    /// True if the unit should be displayed.
    /// </summary>
    public bool IsUnitDisplayed
    {
        get => m_isUnitDisplayed;
        set => m_isUnitDisplayed = value;
    }

    /// <summary>
    /// True if the decimal point should always be displayed. If the value
    /// has no fraction, this means that at least one zero digit will be displayed.
    /// </summary>
    public bool IsDecimalPointAlwaysDisplayed
    {
        get => m_isDecimalPointAlwaysDisplayed;
        set => m_isDecimalPointAlwaysDisplayed = value;
    }

    /// <summary>
    /// True if the sign should always be displayed.
    /// </summary>
    public bool IsSignAlwaysDisplayed
    {
        get => m_isSignAlwaysDisplayed;
        set => m_isSignAlwaysDisplayed = value;
    }

    /// <summary>
    /// Returns the number rounder that this formatter uses to round the values.
    /// </summary>
    public INumberRounder? NumberRounder
    {
        get => m_numberRounder;
        set => m_numberRounder = value;
    }

    /// <summary>
    /// Rounds a double value to the specified number of digits after the decimal point.
    /// </summary>
    /// <param name="value">The value to round.</param>
    /// <param name="digits">The maximum number of digits to have left after
    /// the decimal point after rounding.</param>
    public static double RoundToDoublePrecision(double value, int digits)
    {
        value = Math.Round(value, digits);
        return value;
    }

    /// <summary>
    /// Parses user text into a value in base units. Returns NaN for empty or "auto", and null when
    /// the number cannot be read in either culture.
    /// </summary>
    public double? ParseDouble(string s)
    {
        string numberString = s.Trim();
        string lowerTrimmedString = numberString.ToLowerInvariant();
        int trimmedLength = lowerTrimmedString.Length;

        int unitIndex = 0;
        double factor = 1.0;

        if (lowerTrimmedString == "" || lowerTrimmedString == "auto")
        {
            return double.NaN;
        }

        // The first unit in table order that the text ends with wins, so a unit that is a suffix
        // of a later one must come after it. The test ignores case.
        for (int index = 0; index < m_unitStrings.Length; index++)
        {
            if (lowerTrimmedString.EndsWith(m_unitStrings[index].ToLowerInvariant(),
                StringComparison.Ordinal))
            {
                // unitIndex holds the length of the matched unit, not its position; zero means no
                // unit was found.
                unitIndex = m_unitStrings[index].Length;
                factor = m_unitFactors[index];
                break;
            }
        }

        // If no unit was found in the string, use the factor of the
        // currently set displayed unit.
        if (unitIndex == 0 && !string.IsNullOrEmpty(DisplayedUnit))
        {
            for (int index = 0; index < m_unitStrings.Length; index++)
            {
                if (m_unitStrings[index] == DisplayedUnit)
                {
                    factor = m_unitFactors[index];
                    break;
                }
            }
        }
        else
        {
            // Otherwise, remove the unit that was found.
            numberString = numberString.Substring(0, trimmedLength - unitIndex).Trim();
        }

        double result;
        if (double.TryParse(numberString, NumberStyles.Float,
            m_cultureInfo, out result))
        {
            // Factors convert into base units, e.g. "300 ppi" in the ResolutionPpc table gives 300
            // / 2.54 ≈ 118.1 before rounding.
            result *= factor;

            if (NumberRounder != null)
            {
                result = NumberRounder.RoundDouble(result);
            }

            return result;
        }
        // If the number is in the invariant form, then parsing is always possible
        // even if m_cultureInfo still expects completely different regional settings
        else if (double.TryParse(numberString, NumberStyles.Float,
            CultureInfo.InvariantCulture, out result))
        {
            result *= factor;

            if (NumberRounder != null)
            {
                result = NumberRounder.RoundDouble(result);
            }

            return result;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Formats the specified double value for output purposes
    /// and returns the formatted string.
    /// </summary>
    public string FormatDouble(double value)
    {
        if (double.IsNaN(value))
        {
            return "";
        }

        if (!string.IsNullOrEmpty(DisplayedUnit))
        {
            for (int index = 0; index < m_unitStrings.Length; index++)
            {
                if (DisplayedUnit == m_unitStrings[index])
                {
                    // Formatting divides by the factor that parsing multiplies by, so a value in
                    // base units round-trips through the displayed unit.
                    value /= m_unitFactors[index];
                    break;
                }
            }
        }

        // The culture's number format is cloned so that setting the digit count does not change
        // the shared culture object.
        var culture = (NumberFormatInfo)m_cultureInfo.NumberFormat.Clone();
        culture.NumberDecimalDigits = FractionDigits;
        // "N" applies group separators and FractionDigits but ignores IntegerDigits and
        // IsDecimalPointAlwaysDisplayed.
        string result = value.ToString("N", culture);

        // Zero and negative values get no added sign; negatives already carry the culture's minus
        // sign.
        if (value > 0 && IsSignAlwaysDisplayed)
        {
            result = "+" + result;
        }

        if (IsUnitDisplayed && !string.IsNullOrEmpty(DisplayedUnit))
        {
            // Degree, minute and second marks attach to the number directly; other units are
            // separated by a space.
            if (DisplayedUnit == "°" || DisplayedUnit == "'" || DisplayedUnit == "\"")
            {
                result = result + DisplayedUnit;
            }
            else
            {
                result = result + " " + DisplayedUnit;
            }
        }

        return result;
    }

    /// <summary>
    /// Formats the specified double value (converted to the active unit) for
    /// output purposes in a number box. The value is rounded to the given
    /// number of digits and returned without the unit.
    /// </summary>
    public string FormatDoubleForNumberBox(double value, int digits)
    {
        if (double.IsNaN(value))
        {
            return "";
        }

        if (!string.IsNullOrEmpty(DisplayedUnit))
        {
            for (int index = 0; index < m_unitStrings.Length; index++)
            {
                if (DisplayedUnit == m_unitStrings[index])
                {
                    value /= m_unitFactors[index];
                    break;
                }
            }
        }

        return Math.Round(value, digits).ToString(null, m_cultureInfo);
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public NumberFormatter(NumberFormatterEnum format)
    {
        FractionDigits = 2;
        IntegerDigits = 1;
        IsUnitDisplayed = true;

        m_cultureInfo = Thread.CurrentThread.CurrentUICulture;

        // Each preset sets the displayed unit and a table whose factors map every unit into one
        // base unit.
        switch (format)
        {
            case NumberFormatterEnum.ResolutionPpc:
                {
                    DisplayedUnit = "px/cm";
                    m_unitStrings = new string[]
                    {
                        "px/in", "ppi", "px/cm", "ppc", "ppcm"
                    };
                    // Base unit is pixels per centimetre: 300 px/in becomes 300 / 2.54 ≈ 118.1
                    // px/cm.
                    m_unitFactors = new double[]
                    {
                        1 / 2.54, 1 / 2.54, 1.0, 1.0, 1.0
                    };
                    break;
                }
            case NumberFormatterEnum.ResolutionPpi:
                {
                    DisplayedUnit = "px/in";
                    m_unitStrings = new string[]
                    {
                        "px/in", "ppi", "px/cm", "ppc", "ppcm"
                    };
                    // Base unit is pixels per inch: 100 px/cm becomes 100 * 2.54 = 254 px/in.
                    m_unitFactors = new double[]
                    {
                        1.0, 1.0, 2.54, 2.54, 2.54
                    };
                    break;
                }

            case NumberFormatterEnum.FontSize:
                {
                    DisplayedUnit = "pt";
                    m_unitStrings = new string[] { "px", "in", "cm", "pt" };
                    // Base unit is pixels at 96 per inch, so 12 pt = 12 * 96 / 72 = 16 px and 1 cm
                    // ≈ 37.8 px.
                    m_unitFactors = new double[] { 1.0, 96.0, 96.0 / 2.54, 96.0 / 72.0 };
                    FractionDigits = 0;
                    break;
                }

            case NumberFormatterEnum.Length:
                {
                    DisplayedUnit = "px";
                    m_unitStrings = new string[] { "px", "in", "cm", "pt" };
                    m_unitFactors = new double[] { 1.0, 96.0, 96.0 / 2.54, 96.0 / 72.0 };
                    FractionDigits = 0;
                    break;
                }

            case NumberFormatterEnum.Exposure:
                {
                    DisplayedUnit = "EV";
                    m_unitStrings = new string[] { "EV", };
                    m_unitFactors = new double[] { 1.0 };
                    break;
                }

            case NumberFormatterEnum.Alpha:
                {
                    DisplayedUnit = "%";
                    m_unitStrings = new string[] { "%" };
                    // Base unit is 0–255 alpha, so 100 % = 255 and 50 % = 127.5.
                    m_unitFactors = new double[] { 2.55 };
                    FractionDigits = 0;
                    break;
                }

            case NumberFormatterEnum.Angle:
                {
                    DisplayedUnit = "°";
                    m_unitStrings = new string[] { "°", "deg", "rad", "'", "\"" };
                    m_unitFactors = new double[]
                    {
                    1.0, 1.0, 180.0 / Math.PI, 1.0 / 60.0, 1.0 / 3600.0
                    };
                    FractionDigits = 1;
                    break;
                }

            case NumberFormatterEnum.FactorPercentage:
                {
                    // Base unit is a factor, so 150 % = 1.5.
                    DisplayedUnit = "%";
                    m_unitStrings = new string[] { "%" };
                    m_unitFactors = new double[] { 0.01 };
                    FractionDigits = 0;
                    break;
                }

            // Other enum values have empty unit tables and no displayed unit.
            default:
                {
                    m_unitStrings = new string[0];
                    m_unitFactors = new double[0];
                    break;
                }
        }
    }
}
