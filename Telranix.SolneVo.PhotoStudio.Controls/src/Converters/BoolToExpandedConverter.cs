/*
 * Converts a Boolean to TemplateType.Expanded when true and to Collapsed otherwise, including for
 * null or non-Boolean input; converting back yields true only for Expanded.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Telranix.SolneVo.PhotoStudio.Controls.Buttons;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters
{

    public class BoolToExpandedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Boolean && (Boolean)value)
            {
                return TemplateType.Expanded;
            }

            return TemplateType.Collapsed;           
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TemplateType && (TemplateType)value == TemplateType.Expanded)
            {
                return true;
            }

            return false;
        }
    }    
}
