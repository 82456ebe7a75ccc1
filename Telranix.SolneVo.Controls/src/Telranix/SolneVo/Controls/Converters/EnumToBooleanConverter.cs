/*
 * Links an enum, bool or null source to a bool target such as a radio button or check box, with
 * the parameter naming the value or values that count as a match. Convert decides whether the
 * source matches, and ConvertBack writes the parameter's value back to the source when the target
 * turns true. When the target turns false, ConvertBack returns NullValue. IsNullable decides what
 * happens when NullValue has been set to null.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    public class EnumToBooleanConverter : IValueConverter
    {
        public EnumToBooleanConverter()
        {
            // By default, a target that turns false leaves the source unchanged.
            NullValue = Binding.DoNothing;
        }

        private bool _isNullable;

        /// <summary>
        /// Read only in ConvertBack, and only when NullValue has been set to null.
        /// </summary>
        public bool IsNullable
        {
            get { return _isNullable; }
            set { _isNullable = value; }
        }

        private object _nullValue;

        public object NullValue
        {
            get { return _nullValue; }
            set { _nullValue = value; }
        }

        #region IValueConverter Members

        public object Convert
        (
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // A null value does not enter this branch. A bool value is compared with the parameter
            // parsed as a bool. A parameter that does not parse becomes null, so it matches no
            // bool value.
            if (value is Nullable<bool>)
            {
                Nullable<bool> parameterValue = null;

                var s = parameter as string;
                if (s != null)
                {
                    bool b;
                    if (Boolean.TryParse(s, out b))
                    {
                        parameterValue = b;
                    }
                }

                return ((Nullable<bool>)value == parameterValue);
            }
            // A null source matches a null parameter or the text "null" in any letter case.
            if (value == null && (parameter == null || string.Equals(parameter as string, "null",
                StringComparison.OrdinalIgnoreCase)))
            {
                return true;
            }
            if (value == null || parameter == null)
            {
                return false;
            }

            var valueString = value.ToString();
            var parameterString = parameter.ToString();

            // A comma list matches when any entry equals the value's name, ignoring case, so
            // "Red,Blue" matches Blue. The comma test comes first, so a parameter holding commas
            // never reaches the pipe or flags checks.
            if (parameterString.Contains(','))
            {
                return parameterString.Split(new char[] { ',' },
                    StringSplitOptions.RemoveEmptyEntries).Any(p => string.Equals(
                    valueString, p, StringComparison.OrdinalIgnoreCase));
            }
            
            if (parameterString.Contains('|'))
            {
                return parameterString.Split(new char[] { '|' },
                    StringSplitOptions.RemoveEmptyEntries).Any(p => string.Equals(
                    valueString, p, StringComparison.OrdinalIgnoreCase));
            }

            var type = value.GetType();
            // For an enum marked Flags, the result is true when any bit is shared. Example:
            // Read|Write with parameter "Write" gives true. Enum.Parse here is case-sensitive and
            // throws on a name the enum lacks.
            if (type.GetCustomAttributes(typeof(FlagsAttribute), true).Length == 1)
            {
                var param = Enum.Parse(type, parameterString);
                return ((System.Convert.ToUInt64(value) & System.Convert.ToUInt64(param)) != 0);
            }

            return string.Equals(valueString, parameterString,
                StringComparison.OrdinalIgnoreCase);
        }

        public object ConvertBack
        (
            object value,
            Type targetType,
            object parameter,
            System.Globalization.CultureInfo culture
        )
        {
            // A target that turns true writes the parameter parsed as a bool, or null if it does
            // not parse. A target that turns false returns Binding.DoNothing, which leaves the
            // source unchanged.
            if (targetType == typeof(Nullable<bool>)
                && value != null && value.GetType() == typeof(bool))
            {
                if ((bool)value)
                {
                    Nullable<bool> parameterValue = null;

                    var s = parameter as string;
                    if (s != null)
                    {
                        bool b;
                        if (Boolean.TryParse(s, out b))
                        {
                            parameterValue = b;
                        }
                    }

                    return parameterValue;
                }
                return Binding.DoNothing;
            }

            if (value == null && parameter == null)
            {
                return null;
            }
            if (value == null || parameter == null)
            {
                return null;
            }

            // A Nullable enum target is reduced to its enum type so that Enum.Parse can build the
            // value.
            if (targetType.IsGenericType && !targetType.IsGenericTypeDefinition
                && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                targetType = targetType.GetGenericArguments()[0];
            }

            // The value must be a boxed bool here, or the cast throws.
            var res = (bool)value;
            var paramString = parameter.ToString();

            if (res)
            {
                // Parsing ignores case, so "red" gives Red.
                return Enum.Parse(targetType, paramString, true);
            }

            var result = NullValue;
            // When NullValue is null and IsNullable is false, null is returned. When IsNullable is
            // true, DependencyProperty.UnsetValue is returned instead.
            if (result == null)
            {
                if (IsNullable == false)
                {
                    return null;
                }
                result = DependencyProperty.UnsetValue;
            }
            return result;
        }

        #endregion
    }
}
