/*
 * Decides from an enum value and a parameter naming one or more members whether to return
 * TrueValue or FalseValue. With the defaults these values are Visible and Collapsed. The parameter
 * can hold a single name or a list separated by commas or pipes. Flags enums match on any shared
 * bit, and other enums match by name, ignoring case. The inverse subclass only swaps the defaults.
 */
using System;
using System.Linq;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    public class EnumToVisibilityConverter : ValueConverterBase
    {
        public EnumToVisibilityConverter()
        {
            TrueValue = Visibility.Visible;
            FalseValue = Visibility.Collapsed;
        }

        private object _trueValue;
        private object _falseValue;

        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null source is treated as no match.
            if (value == null)
            {
                return FalseValue;
            }
            var valueString = value.ToString();
            var parameterString = parameter != null ? parameter.ToString() : null;
            string[] collection;

            // The parameter is required, since it is read without a null check.
            if (parameterString.Contains(',') || parameterString.Contains('|'))
            {
                collection = parameterString.Split(new char[] {',', '|'},
	                StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                collection = new[] {parameterString};
            }

            var type = value.GetType();

            // Example with a Flags enum: value Read|Write and parameter "Write|Delete" share the
            // Write bit, so the result is TrueValue.
            if (type.GetCustomAttributes(typeof(FlagsAttribute), true).Length == 1)
            {
                foreach (var p in collection)
                {
                    try
                    {
                        var param = Enum.Parse(type, p);
                        if ((System.Convert.ToUInt64(value) & System.Convert.ToUInt64(param)) != 0)
                        {
                            return TrueValue;
                        }
                    }
                    catch (Exception)
                    {
                        // An entry the enum does not define shows a message box and is skipped, so
                        // the remaining entries are still tested.
                        MessageBox.Show(p + " not in " + type.ToString());
                    }
                }
                return FalseValue;
            }

            // Names are compared ignoring case, so "red" matches Red.
            if (!collection.Any(p => string.Equals(valueString, p,
	            StringComparison.OrdinalIgnoreCase)))
            {
                return FalseValue;
            }

            return TrueValue;
        }
        
        public object TrueValue
        {
            get { return _trueValue; }
            set { _trueValue = value; }
        }

        public object FalseValue
        {
            get { return _falseValue; }
            set { _falseValue = value; }
        }
    }

    /// <summary>
    /// Same matching, with Collapsed on a match and Visible otherwise.
    /// </summary>
    public class InverseEnumToVisibilityConverter : EnumToVisibilityConverter
    {
        public InverseEnumToVisibilityConverter()
        {
            TrueValue = Visibility.Collapsed;
            FalseValue = Visibility.Visible;
        }
    }
}
