/*
 * Pairs a font family with a weight and stretch, ordered by family source name, then weight, then
 * stretch. Name builds the display label, adding weight and stretch text only when they differ
 * from Normal, and ToString returns that label.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls;

public class Font : IComparable<Font>
{
    private FontFamily m_family;

    private FontStretch m_stretch;

    private FontWeight m_weight;

    public Font(FontFamily family, FontWeight weight, FontStretch stretch)
    {
        Family = family;
        Weight = weight;
        Stretch = stretch;
    }

    public FontFamily Family
    {
        get
        {
            return m_family;
        }

        set
        {
            m_family = value;
        }
    }

    public FontStretch Stretch
    {
        get
        {
            return m_stretch;
        }

        set
        {
            m_stretch = value;
        }
    }

    public FontWeight Weight
    {
        get
        {
            return m_weight;
        }

        set
        {
            m_weight = value;
        }
    }

    /// <summary>
    /// Each key breaks ties left by the one before. A null other yields 1, which places this
    /// instance after it. Family names use culture-sensitive string comparison.
    /// </summary>
    public int CompareTo(Font other)
    {
        if (other != null)
        {
            int result = Family.Source.CompareTo(other.Family.Source);
            if (result == 0)
            {
                result = FontWeight.Compare(Weight, other.Weight);
                if (result == 0)
                {
                    result = FontStretch.Compare(Stretch, other.Stretch);
                }
            }

            return result;
        }

        return 1;
    }

    /// <summary>
    /// For example, family Arial with Bold weight and Normal stretch gives "Arial Bold", while
    /// all-Normal values give just "Arial".
    /// </summary>
    public string Name
    {
        get
        {
            string name = Family.Source;
            if (Weight != FontWeights.Normal)
            {
                name += $" {Weight}";
            }

            if (Stretch != FontStretches.Normal)
            {
                name += $" {Stretch}";
            }

            return name;
        }
    }

    public override string ToString()
    {
        return Name;
    }
}
