/*
 * Upper-cases string values with the invariant culture, so the result does not depend on the
 * user's locale. Empty strings come back unchanged, and non-string values, including null, pass
 * through as they are.
 */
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
            string stringValue = value as string;

            if (stringValue != null)
            {
                if (!string.IsNullOrEmpty(stringValue))
                {
                    stringValue = stringValue.ToUpperInvariant();
                }

                return stringValue;
            }

            return value;
        }
        #endregion
    }
}
