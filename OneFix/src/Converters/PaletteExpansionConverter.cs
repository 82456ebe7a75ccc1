/*
 * Reports whether a palette panel is expanded by testing the IsExpanded bit of a boxed
 * PaletteFlags value, and returns a boxed bool. Other bits set alongside IsExpanded do not change
 * the result. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using OneFix.Models;
using OneFix.ViewModels;

namespace OneFix.Converters
{
    /// <summary>
    /// Converter Class handling PalettePanel Expansion state from corresppondent PaletteFlags
    /// </summary>
    public class PaletteExpansionConverter : IValueConverter
    {
        
        private OneFixShellViewModel _ViewModel;

        public object Convert(object value
                                , Type targetType
                                , object parameter
                                , CultureInfo culture)
        {
            PaletteFlags  paletteFlags;
            // The cast requires a boxed PaletteFlags, and any other value throws.
            paletteFlags = (PaletteFlags)value;
            // HasFlag checks only for the IsExpanded bit, so IsExpanded combined with IsVisible
            // still gives true.
            if (paletteFlags.HasFlag(PaletteFlags.IsExpanded))
            { return (true); }
            else
            { return (false); }
        }

        public object ConvertBack(object value
                                    , Type targetType
                                    , object parameter
                                    , CultureInfo culture)
        {
            return null;
        }

        public OneFixShellViewModel ViewModel { get => _ViewModel; set => _ViewModel = value; }
    }
}
