/*
 * Turns a sequence of BlendMode values into a list of display key strings for a palette panel
 * control, one key for each recognised mode, in input order. Modes other than COLOR, LUMINOSITY,
 * SATURATION and HUE are dropped, so the list can be shorter than the input. ConvertBack returns
 * null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using OneFix.Models;


namespace OneFix.Converters
{
    /// <summary>
    /// Converter to handle displaying Blend mode options for control in palettepanel
    /// </summary>
    public class BlendModeToItemsSourceConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // value must be an IEnumerable<BlendMode>; any other type makes the cast throw, and a
            // null value makes the foreach throw.
            var blendModes = (IEnumerable<BlendMode>)value;
            var displayKeys = new List<string> { };
            foreach (var blendMode in blendModes)
            {
                // An empty string marks a mode with no key, so the check below can skip it.
                string displayKey = "";
                switch (blendMode)
                {
                    case BlendMode.COLOR:
                        displayKey = "flagdata_modeColor";
                        break;
                    case BlendMode.LUMINOSITY:
                        displayKey = "flagdata_modeLuminosity";
                        break;
                    case BlendMode.SATURATION:
                        displayKey = "flagdata_modeSaturation";
                        break;
                    case BlendMode.HUE:
                        displayKey = "flagdata_modeHue";
                        break;
                };
                // For example, the input [HUE, COLOR, HUE] yields ["flagdata_modeHue",
                // "flagdata_modeColor", "flagdata_modeHue"], because duplicates are kept.
                if (displayKey != "")
                { displayKeys.Add(displayKey); }
            };
            return (displayKeys);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    

}
