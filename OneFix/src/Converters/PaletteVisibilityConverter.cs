/*
 * Maps a palette handle's PaletteFlags to visibility: Visible when the IsVisible bit is set,
 * whatever else is set, and Hidden otherwise. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using OneFix.Models;
using OneFix.ViewModels;

namespace OneFix.Converters
{
    /// <summary>
    /// This converter handles PaletteHandle visibility state, 
    /// by taking input value from corresponding PaletteFlag state.
    /// </summary>
    public class PaletteVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PaletteFlags paletteFlags = (PaletteFlags)value;

            // Hidden rather than Collapsed keeps the handle's layout space reserved while it
            // cannot be seen.
            if (paletteFlags.HasFlag(PaletteFlags.IsVisible))
            { return Visibility.Visible; }
            else
            { return Visibility.Hidden; }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
