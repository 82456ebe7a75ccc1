/*
 * Converts a boxed BlendMode into a combobox index: COLOR 0, LUMINOSITY 1, SATURATION 2, HUE 3.
 * ConvertBack returns null, so the index is never turned back into a mode.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using OneFix.Models;

namespace OneFix.Converters
{
    /// <summary>
    /// Converter converting blendmode to Combobox current index
    /// </summary>
    public class BlendModeToIndexConverter : IValueConverter
    {
        public object Convert(object value
                                , Type targetType
                                , object parameter
                                , CultureInfo culture)
        {
            // The unboxing cast requires value to be a boxed BlendMode, and any other value
            // throws.
            switch ((BlendMode)value)
            {
                case BlendMode.COLOR:return 0;
                case BlendMode.LUMINOSITY:return 1;
                case BlendMode.SATURATION:return 2;
                case BlendMode.HUE: return 3;
                // Any other BlendMode falls back to index 0, the same index as COLOR.
                default: return 0;
            }
        }

        public object ConvertBack(object value
                                    , Type targetType
                                    , object parameter
                                    , CultureInfo culture)
        {
            return null;
        }
    }
}
