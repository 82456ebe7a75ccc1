/*
 * Chooses "Expanded" or "Collapsed" for a preset group by reading only its first preset, and the
 * rest are not examined. An empty collection gives "Expanded", and input of any other type,
 * including null, gives null. ConvertBack returns null.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using OneFix.ViewModels;

namespace OneFix.Converters
{
    /// <summary>
    /// This converter handles presetgroup binding if it is expanded or not
    /// using value passed from presetpagegrouptemplate
    /// </summary>
    public class PresetGroupExpandedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is ObservableMangoCollection<PresetThumbnailViewModel>)
            {
                var presets = value as ObservableMangoCollection<PresetThumbnailViewModel>;
                // This count check keeps presets[0] from being read on an empty collection.
                if (presets.Count == 0)
                { return "Expanded"; }
                else
                {
                    // The mapping is inverted: a GroupDisplayStatus of true gives "Collapsed", and
                    // false gives "Expanded".
                    if (presets[0].GroupDisplayStatus == true)
                    { return "Collapsed"; }
                    else
                    { return "Expanded"; }
                }
            };
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
