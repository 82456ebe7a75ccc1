/*
 * Shows a fraction as percent text and parses the text back into a fraction. The last value passed
 * to Convert is kept so that ConvertBack can return it when the edited text does not parse.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    public class DoubleToPercentConverter : IValueConverter
    {
        object _preValue;
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
          
        
            if (value == null)
                return null;          

            _preValue = value;

            // The value must be a boxed double. Example: 0.1234 with parameter "1" gives 12.34,
            // rounded to 12.3, so the text is "12.3%".
            double result = ((double)value) * 100;
            int round;
            if(parameter != null && int.TryParse(parameter.ToString(), out round))
            {
                result = Math.Round(result,round);
            }

            return result + "%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            // Every "%" is removed before parsing, so "12.3%" and "12.3" both give 0.123.
            if (double.TryParse(((string)value).Replace("%", ""), out result))
            {
                return result / 100;                
            }

            // Text that does not parse makes the source keep the value it last showed.
            return _preValue;
        }
    }
}
