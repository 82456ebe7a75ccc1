/*
 * Formats a font size for the one-way Text binding: null becomes the shared "mixed" string and a
 * number becomes its text. Any other type throws, and ConvertBack is never expected to run.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls
{
    public class FontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return Properties.StringTable.Mixed;
            }

            if (value is double?)
            {
                var size = (double?)value;

                if (!size.HasValue)
                {
                    return Properties.StringTable.Mixed;
                }

                // Formats with the thread's current culture, not the culture argument. The combo
                // box's parser accepts either a comma or a dot as the decimal separator.
                return size.Value.ToString();
            }

            if (value is double)
            {
                return ((double)value).ToString();
            }

            throw new InvalidOperationException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
