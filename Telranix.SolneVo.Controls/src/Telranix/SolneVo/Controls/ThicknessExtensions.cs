/*
 * Adds tests and a size sum to WPF's Thickness. The zero and uniform checks apply DoubleUtil to
 * each side, Collapse adds opposite sides together, and IsValid rejects whole categories of values
 * unless its flags allow them.
 */
using System.Windows;

namespace Telranix.SolneVo.Controls
{
    public static class ThicknessExtensions
    {
        public static bool IsZero(this Thickness thickness)
        {
            return DoubleUtil.IsZero(thickness.Left) && DoubleUtil.IsZero(thickness.Top) && DoubleUtil.IsZero(thickness.Right) && DoubleUtil.IsZero(thickness.Bottom);
        }

        public static bool IsUniform(this Thickness thickness)
        {
            // Each side is compared with Left only, so Left is the reference for uniformity.
            return DoubleUtil.AreClose(thickness.Left, thickness.Top) && DoubleUtil.AreClose(thickness.Left, thickness.Right) && DoubleUtil.AreClose(thickness.Left, thickness.Bottom);
        }

        public static Size Collapse(this Thickness thickness)
        {
            // Example: Thickness(1,2,3,4) gives Size(4,6); WPF's Size constructor throws when
            // either sum is negative.
            return new Size(thickness.Left + thickness.Right, thickness.Top + thickness.Bottom);
        }

        /// <summary>
        /// The checks run in the order negative, NaN, positive infinity, negative infinity, and the
        /// first one that fails returns false.
        /// </summary>
        public static bool IsValid(this Thickness thickness, bool allowNegative, bool allowNaN, bool allowPositiveInfinity, bool allowNegativeInfinity)
        {
            if (!allowNegative)
            {
                // NaN fails every comparison, so it passes this check and only the NaN check
                // rejects it. Negative infinity is below zero, so with allowNegative false it is
                // rejected here even when allowNegativeInfinity is true.
                if(thickness.Left < 0 || thickness.Right < 0 || thickness.Top < 0 || thickness.Bottom < 0)
                {
                    return false;
                }
            }

            if (!allowNaN)
            {
                if (DoubleUtil.IsNaN(thickness.Left) || DoubleUtil.IsNaN(thickness.Right) || DoubleUtil.IsNaN(thickness.Top) || DoubleUtil.IsNaN(thickness.Bottom))
                {
                    return false;
                }
            }

            if (!allowPositiveInfinity)
            {
                if (double.IsPositiveInfinity(thickness.Left) || double.IsPositiveInfinity(thickness.Right) || double.IsPositiveInfinity(thickness.Top) || double.IsPositiveInfinity(thickness.Bottom))
                {
                    return false;
                }
            }

            if (!allowNegativeInfinity)
            {
                if (double.IsNegativeInfinity(thickness.Left) || double.IsNegativeInfinity(thickness.Right) || double.IsNegativeInfinity(thickness.Top) || double.IsNegativeInfinity(thickness.Bottom))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
