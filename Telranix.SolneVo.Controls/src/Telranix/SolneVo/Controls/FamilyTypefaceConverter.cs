/*
 * Turns a FamilyTypeface into its en-US adjusted face name for display, with any "350" in that
 * name replaced by "Semilight". Any other value, or a face with no en-US name, is returned
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace Telranix.SolneVo.Controls
{
    public class FamilyTypefaceConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            FamilyTypeface familyTypeface = value as FamilyTypeface;
            if (familyTypeface != null &&
                familyTypeface.AdjustedFaceNames.TryGetValue(XmlLanguage.GetLanguage("en-US"), out string face))
                return face.Replace("350", "Semilight");
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion works one way only, so a binding that writes back through this converter
            // throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
