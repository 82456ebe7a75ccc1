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
            // The value must be an enumerable of BlendMode; a null value throws when enumerated in
            // the loop below.
            var blendModeAA = (IEnumerable<BlendMode>)value;
            var blendModeBB = new List<string> { };
            foreach (var ii in blendModeAA)
            {
                // An empty string marks a mode with no display key, so modes outside the four
                // cases are dropped rather than listed.
                string xx = "";
                switch (ii)
                {
                    case BlendMode.COLOR:
                        xx = "flagdata_modeColor";
                        break;
                    case BlendMode.LUMINOSITY:
                        xx = "flagdata_modeLuminosity";
                        break;
                    case BlendMode.SATURATION:
                        xx = "flagdata_modeSaturation";
                        break;
                    case BlendMode.HUE:
                        xx = "flagdata_modeHue";
                        break;
                };
                // Dropping unknown modes shifts later entries, so their positions can disagree
                // with BlendModeToIndexConverter.
                if (xx != "")
                { blendModeBB.Add(xx); }
            };
            // The list holds resource-style key strings, one per recognised mode, in input order.
            return (blendModeBB);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    

}
