using System.Windows;

namespace Telranix.SolneVo.Controls
{
    internal static class CornerRadiusExtensions
    {
        /// <summary>
        /// Every corner is compared with TopLeft using DoubleUtil's relative tolerance, so tiny
        /// rounding differences still count as uniform.
        /// </summary>
        public static bool IsUniform(this CornerRadius cornerRadius)
        {
            return DoubleUtil.AreClose(cornerRadius.TopLeft, cornerRadius.TopRight)
                && DoubleUtil.AreClose(cornerRadius.TopLeft, cornerRadius.BottomRight)
                && DoubleUtil.AreClose(cornerRadius.TopLeft, cornerRadius.BottomLeft);
        }

        /// <summary>
        /// The strict form: any negative, NaN or infinite corner makes the radius invalid.
        /// </summary>
        public static bool IsValid(this CornerRadius cornerRadius)
        {
            return cornerRadius.IsValid(false, false, false, false);
        }

        /// <summary>
        /// Each flag relaxes one check; a corner radius is valid only if every disallowed kind of
        /// value is absent on all four corners.
        /// </summary>
        public static bool IsValid(this CornerRadius cornerRadius, bool allowNegative, bool allowNaN, bool allowPositiveInfinity, bool allowNegativeInfinity)
        {
            if (!allowNegative)
            {
                // A NaN corner is not below zero, so it passes this check and is caught only by
                // the NaN check.
                if (cornerRadius.TopLeft < 0 || cornerRadius.TopRight < 0 || cornerRadius.BottomLeft < 0 || cornerRadius.BottomRight < 0)
                {
                    return false;
                }
            }

            if (!allowNaN)
            {
                if (double.IsNaN(cornerRadius.TopLeft) || double.IsNaN(cornerRadius.TopRight) || double.IsNaN(cornerRadius.BottomLeft) || double.IsNaN(cornerRadius.BottomRight))
                {
                    return false;
                }
            }

            if (!allowPositiveInfinity)
            {
                if (double.IsPositiveInfinity(cornerRadius.TopLeft) || double.IsPositiveInfinity(cornerRadius.TopRight) || double.IsPositiveInfinity(cornerRadius.BottomLeft) || double.IsPositiveInfinity(cornerRadius.BottomRight))
                {
                    return false;
                }
            }

            if (!allowNegativeInfinity)
            {
                // Negative infinity already fails the negative check, so this one matters only
                // when allowNegative is true.
                if (double.IsNegativeInfinity(cornerRadius.TopLeft) || double.IsNegativeInfinity(cornerRadius.TopRight) || double.IsNegativeInfinity(cornerRadius.BottomLeft) || double.IsNegativeInfinity(cornerRadius.BottomRight))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
