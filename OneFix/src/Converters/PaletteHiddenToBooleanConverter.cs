/*
 * Returns true only when a PaletteFlags value equals IsHidden exactly, unlike the HasFlag tests in
 * the other palette converters. ConvertBack returns null.
 */
using System;
using System.Globalization;
using OneFix.Models;


namespace OneFix.Converters
{
    public class PaletteHiddenToBooleanConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PaletteFlags paletteFlags = (PaletteFlags)value;
            // Because this is an equality test, IsHidden combined with any other flag gives false.
            if(paletteFlags == PaletteFlags.IsHidden)
            { return true; }
            else
            { return false; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
