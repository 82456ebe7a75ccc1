/*
 * Describes one face of a font family by its weight, style and stretch. A face can also be
 * invalid, which stands for a mixed selection and prints as the Mixed string. The constructors
 * fold Oblique into Italic, though the Style setter stores whatever it is given. Faces are ordered
 * by validity, then stretch, then weight, then style, and equality and every comparison operator
 * come from that same Compare. ToString builds a label from the non-Normal parts, while the static
 * helpers turn single weights, stretches and styles into localized names, reading internal numeric
 * values by reflection.
 */
using Telranix.SolneVo.Controls.Properties;
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

public struct FontFace : IFormattable, IComparable
{
    /// <summary>
    /// Defaults to false, so a default(FontFace) counts as valid and carries the default weight,
    /// style and stretch values.
    /// </summary>
    private bool m_isInvalid;

    private FontWeight m_weight;

    private FontStyle m_style;

    private FontStretch m_stretch;

    /// <summary>
    /// Hold the non-public RealWeight and RealStretch properties found by the static constructor,
    /// or null when GetProperty finds none.
    /// </summary>
    private static PropertyInfo PI_FontWeightToInt;

    private static PropertyInfo PI_FontStretchToInt;

    public FontWeight Weight
    {
        readonly get
        {
            return m_weight;
        }

        set
        {
            m_weight = value;
        }
    }

    public FontStyle Style
    {
        readonly get
        {
            return m_style;
        }

        set
        {
            m_style = value;
        }
    }

    public FontStretch Stretch
    {
        readonly get
        {
            return m_stretch;
        }

        set
        {
            m_stretch = value;
        }
    }

    public static FontFace Invalid
    {
        get
        {
            // Only the flag is set, and weight, style and stretch keep their default values, so
            // any two Invalid faces compare equal.
            return new FontFace
            {
                m_isInvalid = true
            };
        }
    }

    public bool IsValid => !m_isInvalid;

    public bool IsInvalid => m_isInvalid;

    public FontFace(FamilyTypeface typeface)
        : this()
    {
        Weight = typeface.Weight;
        // Oblique is stored as Italic, so an oblique face and an italic face with the same weight
        // and stretch compare equal.
        Style = ((typeface.Style == FontStyles.Oblique) ? FontStyles.Italic : typeface.Style);
        Stretch = typeface.Stretch;
        m_isInvalid = false;
    }

    public FontFace(FontStretch stretch, FontWeight weight)
        : this()
    {
        Weight = weight;
        Style = FontStyles.Normal;
        Stretch = stretch;
        m_isInvalid = false;
    }

    public FontFace(FontStretch stretch, FontWeight weight, FontStyle style)
        : this()
    {
        Weight = weight;
        Style = ((style == FontStyles.Oblique) ? FontStyles.Italic : style);
        Stretch = stretch;
        m_isInvalid = false;
    }

    public static string FontWeightToString(FontWeight fontWeight)
    {
        if (PI_FontWeightToInt != null)
        {
            // The internal numeric weight is mapped to a localized name. Any value at or below 100
            // is UltraLight, and values between the listed steps, such as 450, fall through to
            // ToString.
            int realWeight = (int)PI_FontWeightToInt.GetValue(fontWeight, null);
            if (realWeight <= 100)
            {
                return StringTable.FontWeights_UltraLight;
            }

            switch (realWeight)
            {
                case 200:
                    return StringTable.FontWeights_ExtraLight;
                case 300:
                    return StringTable.FontWeights_Light;
                case 350:
                    return StringTable.FontWeights_SemiLight;
                case 400:
                    return StringTable.FontWeights_Normal;
                case 500:
                    return StringTable.FontWeights_Medium;
                case 600:
                    return StringTable.FontWeights_SemiBold;
                case 700:
                    return StringTable.FontWeights_Bold;
                case 800:
                    return StringTable.FontWeights_ExtraBold;
                case 900:
                    return StringTable.FontWeights_Black;
                case 950:
                    return StringTable.FontWeights_ExtraBlack;
            }
        }

        return fontWeight.ToString();
    }

    public static string FontStretchToString(FontStretch fontStretch)
    {
        if (PI_FontWeightToInt != null)
        {
            // The internal stretch numbers 1 to 9 each pick a localized name; any other number
            // falls through to ToString.
            switch ((int)PI_FontStretchToInt.GetValue(fontStretch, null))
            {
                case 1:
                    return StringTable.FontStretches_UltraCondensed;
                case 2:
                    return StringTable.FontStretches_ExtraCondensed;
                case 3:
                    return StringTable.FontStretches_Condensed;
                case 4:
                    return StringTable.FontStretches_SemiCondensed;
                case 5:
                    return StringTable.FontStretches_Normal;
                case 6:
                    return StringTable.FontStretches_SemiExpanded;
                case 7:
                    return StringTable.FontStretches_Expanded;
                case 8:
                    return StringTable.FontStretches_ExtraExpanded;
                case 9:
                    return StringTable.FontStretches_UltraExpanded;
            }
        }

        return fontStretch.ToString();
    }

    /// <summary>
    /// Any style that is neither Normal nor Oblique, Italic included, gets the Italic name.
    /// </summary>
    public static string FontStyleToString(FontStyle style)
    {
        if (style == FontStyles.Normal)
        {
            return StringTable.FontStyles_Normal;
        }

        if (style == FontStyles.Oblique)
        {
            return StringTable.FontStyles_Oblique;
        }

        return StringTable.FontStyles_Italic;
    }

    /// <summary>
    /// Joins the non-Normal parts as "stretch weight style", separated by single spaces. Only the
    /// weight is localized; stretch and style use their invariant ToString text. For example,
    /// Condensed, Bold and Italic give "Condensed", the localized bold name and "Italic" joined by
    /// spaces, while all-Normal parts give the localized Regular name.
    /// </summary>
    private static string JoinString(FontStyle fontStyle, FontWeight fontWeight, FontStretch fontStretch)
    {
        string styleName = null;
        string weightName = null;
        string stretchName = null;
        string result = StringTable.FontWeights_Regular;
        if (fontWeight != FontWeights.Normal)
        {
            weightName = FontWeightToString(fontWeight);
        }

        if (fontStretch != FontStretches.Normal)
        {
            stretchName = ((IFormattable)fontStretch).ToString(null, CultureInfo.InvariantCulture);
        }

        if (fontStyle != FontStyles.Normal)
        {
            styleName = ((IFormattable)fontStyle).ToString(null, CultureInfo.InvariantCulture);
        }

        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder(7);
        if (stretchName != null)
        {
            stringBuilder.Append(stretchName);
        }

        if (weightName != null)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append(" ");
            }

            stringBuilder.Append(weightName);
        }

        if (styleName != null)
        {
            if (stringBuilder.Length > 0)
            {
                stringBuilder.Append(" ");
            }

            stringBuilder.Append(styleName);
        }

        if (stringBuilder.Length == 0)
        {
            stringBuilder.Append(result);
        }

        return stringBuilder.ToString();
    }

    public static int Compare(FontFace left, FontFace right)
    {
        // Validity decides first: false.CompareTo(true) is -1, so valid faces sort before invalid
        // ones.
        if (left.m_isInvalid != right.m_isInvalid)
        {
            return left.m_isInvalid.CompareTo(right.m_isInvalid);
        }

        int result = FontStretch.Compare(left.Stretch, right.Stretch);
        if (result == 0)
        {
            result = FontWeight.Compare(left.Weight, right.Weight);
        }

        if (result == 0)
        {
            // Style ranks Normal as 0, Italic as 1 and anything else as 2, so the difference
            // orders Normal before Italic before Oblique.
            int leftStyleRank = (left.Style == FontStyles.Normal) ? 0 : ((left.Style == FontStyles.Italic) ? 1 : 2);
            int rightStyleRank = (right.Style == FontStyles.Normal) ? 0 : ((right.Style == FontStyles.Italic) ? 1 : 2);
            result = leftStyleRank - rightStyleRank;
        }

        return result;
    }

    public static bool operator <(FontFace left, FontFace right)
    {
        return Compare(left, right) < 0;
    }

    public static bool operator <=(FontFace left, FontFace right)
    {
        return Compare(left, right) <= 0;
    }

    public static bool operator >(FontFace left, FontFace right)
    {
        return Compare(left, right) > 0;
    }

    public static bool operator >=(FontFace left, FontFace right)
    {
        return Compare(left, right) >= 0;
    }

    public static bool operator ==(FontFace left, FontFace right)
    {
        // Equality means Compare returns 0, so weight and stretch are checked through their own
        // Compare methods rather than field by field.
        return Compare(left, right) == 0;
    }

    public static bool operator !=(FontFace left, FontFace right)
    {
        return !(left == right);
    }

    public bool Equals(FontFace obj)
    {
        return this == obj;
    }

    public override bool Equals(object obj)
    {
        return obj is FontFace && this == (FontFace)obj;
    }

    public override int GetHashCode()
    {
        return m_isInvalid.GetHashCode() ^ Style.GetHashCode() ^ Weight.GetHashCode() ^ Stretch.GetHashCode();
    }

    public override string ToString()
    {
        return ToString(null, null);
    }

    string IFormattable.ToString(string format, IFormatProvider provider)
    {
        return ToString(format, provider);
    }

    private string ToString(string format, IFormatProvider provider)
    {
        // Format and provider are ignored, so a valid face always gives the JoinString label.
        if (!m_isInvalid)
        {
            return JoinString(Style, Weight, Stretch);
        }

        return StringTable.Mixed;
    }

    /// <summary>
    /// Any argument that is not a FontFace, null included, gives 1, which places this face after
    /// it.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is FontFace)
        {
            return Compare(this, (FontFace)obj);
        }

        return 1;
    }

    static FontFace()
    {
        // Runs once before the struct's static members are first used. A missing property leaves
        // its field null, and FontWeightToString then returns the plain ToString text.
        PI_FontWeightToInt = typeof(FontWeight).GetProperty("RealWeight", BindingFlags.Instance | BindingFlags.NonPublic);
        PI_FontStretchToInt = typeof(FontStretch).GetProperty("RealStretch", BindingFlags.Instance | BindingFlags.NonPublic);
    }
}
