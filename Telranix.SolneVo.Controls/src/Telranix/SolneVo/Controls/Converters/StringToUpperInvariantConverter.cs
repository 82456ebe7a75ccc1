using System;
using System.Globalization;
using System.Windows.Data;
using System.Xml.Schema;

namespace Telranix.SolneVo.Controls.Converters
{
    public class StringToUpperInvariantConverter : ValueConverterBase
    {
        #region IValueConverter Members
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-string values are passed through unchanged.
            string val = value as string;

            if (val != null)
            {
                if (!string.IsNullOrEmpty(val))
                {
                    // Invariant casing gives the same result in every culture.
                    val = val.ToUpperInvariant();
                }

                return val;
            }

            return value;
        }
        #endregion
    }
}
