/*
 * Returns true when an enum value does not match the parameter, which is the opposite of the plain
 * enum-to-bool match. It is meant for one-way bindings such as disabling a control for the named
 * members.
 */
using System;
using System.Linq;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    public class InverseEnumToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Two nulls count as a match, so the result is false. If only one side is null, the
            // result is true.
            if (value == null && parameter == null)
            {
                return false;
            }
            if (value == null || parameter == null)
            {
                return true;
            }

            var valueString = value.ToString();
            var parameterString = parameter.ToString();

            // A comma list gives true only when no entry matches, ignoring case. Pipes are not
            // treated as separators here.
            if (parameterString.Contains(','))
            {
                return !parameterString.Split(new char[] { ',' },
                       StringSplitOptions.RemoveEmptyEntries).Any(p => string.Equals(
                       valueString, p, StringComparison.OrdinalIgnoreCase));
            }
            
            var type = value.GetType();
            // For a Flags enum the result is true when no bit is shared. Example: Read with
            // parameter "Write" gives true. Enum.Parse throws on an unknown name.
            if (type.GetCustomAttributes(typeof(FlagsAttribute), true).Length == 1)
            {
                var param = Enum.Parse(type, parameterString);
                return ((System.Convert.ToUInt64(value) & System.Convert.ToUInt64(param)) == 0);
            }

            return !string.Equals(valueString, parameterString,
                StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
