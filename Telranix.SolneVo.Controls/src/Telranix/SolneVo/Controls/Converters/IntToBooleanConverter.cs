/*
 * Compares a bound value with the converter parameter to produce a bool. In reverse, it writes the
 * parameter back as an int when the bound bool is true, which fits radio-button style selection.
 * Matching tries, in order, a comma list, a pipe list, a bitwise flags test and a plain text
 * compare.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    public class IntToBooleanConverter : IValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }
            string valueText = value.ToString();
            string parameterStr = parameter.ToString();
            // Commas win over pipes, so in "1,2|3" the tokens are "1" and "2|3". Value 3 with
            // "1,3,5" gives true through case-insensitive text comparison.
            if (parameterStr.Contains(','))
            {
                return parameterStr.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Any(p => string.Equals(valueText, p, StringComparison.OrdinalIgnoreCase));
            }
            else if (parameterStr.Contains('|'))
            {
                return parameterStr.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Any(p => string.Equals(valueText, p, StringComparison.OrdinalIgnoreCase));
            }

            var enumType = value.GetType();

            // For a [Flags] enum, the parameter is parsed as enum text. The result is true when
            // any bit overlaps, e.g. a value with bits 0b0110 against a parameter resolving to
            // 0b0010.
            if (enumType.GetCustomAttributes(typeof(FlagsAttribute), true).Length == 1)
            {
                var enumValue = Enum.Parse(enumType, parameterStr);

                var hasValue = (System.Convert.ToUInt64(value) & System.Convert.ToUInt64(enumValue)) != 0ul;

                return hasValue;
            }
            return string.Equals(valueText, parameterStr, StringComparison.OrdinalIgnoreCase);
        }

        /// <param name="value">true if the button is pressed</param>
        /// <param name="targetType">type of destination property</param>
        /// <param name="parameter">the integer value of the button</param>
        /// <param name="culture">UI culture</param>
        /// <returns>the integer value of the button if it is pressed</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if ((bool)value)
            {
                if (parameter is string)
                {
                    return Int32.Parse((string)parameter);
                }
                else
                {
                    return System.Convert.ToInt32(parameter);
                }
            }
            // Returning Binding.DoNothing when unchecked leaves the source unchanged, so only the
            // pressed button writes its value.
            return Binding.DoNothing;
        }
    }
}
