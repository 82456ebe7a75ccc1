/*
 * Maps enum values to the entries of Values by position, so Values has to be listed in the same
 * order that Enum.GetValues returns the enum's members. Convert uses the enum's integer value as
 * the index, and ConvertBack finds the entry's position and takes the member at that position.
 */
using System;
using System.Collections.Generic;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    [System.Windows.Markup.ContentPropertyAttribute("Values")]
    public class EnumToValuesConverter : IValueConverter
    {
        public EnumToValuesConverter()
        {
            _values = new List<object>();
        }

        readonly List<object> _values;

        public List<object> Values
        {
            get { return _values; }
        }
    
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The enum must have an int underlying type, and its value must be a valid index into
            // Values.
            int index = (int)value;
           
            return Values[index];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be one of Values, since its position selects the enum member.
            int index = Values.IndexOf(value);
            return Enum.GetValues(targetType).GetValue(index);
        }
    }
}
