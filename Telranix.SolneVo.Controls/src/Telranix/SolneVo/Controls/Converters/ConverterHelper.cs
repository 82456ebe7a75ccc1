/*
 * Static helpers shared by the converters turn loosely typed binding values and XAML parameters
 * into bools, numbers and Visibility values. String parameters are split on commas into tokens and
 * matched case-insensitively, so one parameter such as "Not,True" can carry several flags at once.
 * GetInvert decides whether a result is flipped. GetConditionalVisibility and
 * GetConditionalVisibilityHidden apply that flip before mapping a bool to Visibility, and
 * IntToVisible and several converter classes go through them.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    public static class ConverterHelper
    {
        /// <summary>
        /// Separator shared by GetInvert and ParameterContains. Empty tokens from doubled commas
        /// are dropped, but tokens are not trimmed, so " Not" with a leading space does not match.
        /// </summary>
        private static char[] s_invertSplitters = new char[] { ',' };
        /// <summary>
        /// A bool is returned directly. A string gives true only if one comma token equals "True"
        /// ignoring case, e.g. "Not,true" gives true. Null and other types give false.
        /// </summary>
        public static bool GetBool(Object parameter)
        {
            if (parameter is bool)
            {
                return (bool)parameter;
            }
            else if (parameter is bool?)
            {
                var nullable = (bool?)parameter;
                return nullable.HasValue ? nullable.Value : false;
            }

            return ParameterContains(parameter, bool.TrueString);
        }

        public static int GetInt(object parameter)
        {
            int retValue = 0;

            if (parameter is int)
            {
                return (int)parameter;
            }
            else if (parameter is int?)
            {
                var nullable = (int?)parameter;

                if (nullable == null)
                {
                    return 0;
                }

                return nullable.Value;
            }
            else if (parameter is string)
            {
                // TryParse uses the current culture and sets retValue to 0 on failure, so "42"
                // gives 42 while "4.2" or "abc" gives 0. Types other than int and string also give
                // 0.
                int.TryParse((string)parameter, out retValue);
            }

            return retValue;
        }

        public static double GetDouble(object parameter, double defaultValue = 0.0)
        {
            double retValue = defaultValue;

            if (parameter is double)
            {
                return (double)parameter;
            }
            else if (parameter is double?)
            {
                var nullable = (double?)parameter;

                if (nullable == null)
                {
                    return 0.0;
                }

                return nullable.Value;
            }
            else if (parameter is string)
            {
                // Parsing is culture-invariant with Float style, so "1.5" gives 1.5 on any machine
                // while "1,5" fails. A failed parse leaves retValue at 0, not defaultValue, which
                // survives only for inputs that are neither double nor string.
                double.TryParse((string)parameter, System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out retValue);
            }

            return retValue;
        }

        /// <summary>
        /// Only Visible maps to Collapsed. Hidden, Collapsed and any non-Visibility value,
        /// including null, map to Visible.
        /// </summary>
        public static Visibility InverseVisibility(object value)
        {
            if (value is Visibility)
            {
                return (Visibility)value == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// The flag comes from the value. Nonzero means visible; null or non-int means hidden. The
        /// parameter can invert the result.
        /// </summary>
        public static Visibility IntToVisible(object value, object parameter)
        {
            bool boolValue = false;

            if (value is int)
            {
                boolValue = (int)value != 0;
            }
            else if (value is int?)
            {
                var nullable = (int?)value;
                boolValue = nullable.HasValue ? nullable.Value != 0 : false;
            }

            // Inversion is not ignored here, so value 0 with parameter "Not" yields Visible and
            // value 5 with "Not" yields Collapsed.
            return ConverterHelper.GetConditionalVisibility(boolValue, parameter, false);
        }

        /// <summary>
        /// True only for a boxed Visibility.Visible. Hidden, Collapsed, null and other types give
        /// false.
        /// </summary>
        public static bool IsVisible(Object parameter)
        {
            return (parameter is Visibility && (Visibility)parameter == Visibility.Visible);
        }

        public static bool GetInvert(Object parameter)
        {
            if (parameter is bool)
            {
                return (bool)parameter;
            }
            else if (parameter is bool?)
            {
                var nullable = (bool?)parameter;
                return nullable.HasValue ? nullable.Value : false;
            }

            string parameterString = parameter as string;
            if (!string.IsNullOrEmpty(parameterString))
            {
                // Any one token among Not, !, Opposite, False or Invert turns inversion on, e.g.
                // "True,invert" gives true. A "False" token inverts here, while GetBool looks for
                // "True".
                foreach (var item in parameterString.Split(s_invertSplitters, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (item.Equals("Not", StringComparison.OrdinalIgnoreCase) ||
                        item.Equals("!", StringComparison.OrdinalIgnoreCase) ||
                        item.Equals("Opposite", StringComparison.OrdinalIgnoreCase) ||
                        item.Equals("False", StringComparison.OrdinalIgnoreCase) ||
                        item.Equals("Invert", StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Inversion is applied first, and a false result then becomes Collapsed, which removes the
        /// element from layout. GetConditionalVisibilityHidden differs only in returning Hidden,
        /// which keeps the element's space. Passing ignoreInvert as true skips parsing the
        /// parameter.
        /// </summary>
        public static Visibility GetConditionalVisibility(bool visible, object parameter, bool ignoreInvert = false)
        {
            if (!ignoreInvert && GetInvert(parameter))
            {
                visible = !visible;
            }

            if (!visible)
            {
                return Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public static Visibility GetConditionalVisibilityHidden(bool visible, object parameter, bool ignoreInvert = false)
        {
            if (!ignoreInvert && GetInvert(parameter))
            {
                visible = !visible;
            }

            if (!visible)
            {
                return Visibility.Hidden;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// Matches whole tokens, so "True" is found in ",,TRUE" but not in "Truex". Null, empty or
        /// non-string input gives false.
        /// </summary>
        private static bool ParameterContains(object obj, string txt)
        {
            string parameterString = obj as string;
            if (!string.IsNullOrEmpty(parameterString))
            {
                foreach (var item in parameterString.Split(s_invertSplitters, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (item.Equals(txt, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
    }
}
