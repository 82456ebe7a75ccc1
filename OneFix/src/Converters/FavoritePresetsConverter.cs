/*
 * Builds a new ObservableCollection of only the presets whose FavoriteButtonStatus is true, in
 * their original order. Any input that is not such a collection, including null, yields null. The
 * result is a separate collection, so later changes to the source only appear when the binding
 * runs Convert again.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using OneFix.ViewModels;

namespace OneFix.Converters
{
    /// <summary>
    /// Converter Class filtering the preset thumbnails marked as favorite
    /// </summary>
    public class FavoritePresetsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is System.Collections.ObjectModel.ObservableCollection<PresetThumbnailViewModel>)
            {
                var presets = value as System.Collections.ObjectModel.ObservableCollection<PresetThumbnailViewModel>;
                System.Collections.ObjectModel.ObservableCollection<PresetThumbnailViewModel> favoritePresets;

                favoritePresets = new System.Collections.ObjectModel.ObservableCollection<PresetThumbnailViewModel>(
                    presets.Where(preset => preset.FavoriteButtonStatus == true));
                return (favoritePresets);
            };
            
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
