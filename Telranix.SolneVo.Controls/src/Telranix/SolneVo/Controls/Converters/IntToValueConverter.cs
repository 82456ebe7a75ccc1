/*
 * Compares an integer value with an integer parameter in the same way as the count comparison,
 * then returns TrueValue or FalseValue instead of a bool, so any object can be chosen, such as a
 * brush or text.
 */
using System;
using System.Windows;
using System.Globalization;

namespace Telranix.SolneVo.Controls.Converters
{
    public class IntToValueConverter : ValueConverterBase
    {
        public IntToValueConverter()
        {
            // NotEqual with no parameter yields TrueValue for any non-zero value.
            CompareMode = CompareMode.NotEqual;
        }

        /// <summary>
        /// Neither value is set by the constructor, so both stay null until they are assigned,
        /// often in XAML.
        /// </summary>
        private object _trueValue;
        private object _falseValue;
        private CompareMode _mode;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var res = false;

            // A value that is not an int counts as 0. A non-numeric string parameter throws
            // FormatException.
            var v1 = 0;
            if (value is int)
            {
                v1 = (int)value;
            }
            else if (value is int?)
            {
                v1 = ((int?)value).Value;
            }

            var v2 = 0;
            if (parameter is int)
            {
                v2 = (int)parameter;
            }
            else if (parameter is int?)
            {
                v2 = ((int?)parameter).Value;
            }
            else if (parameter is string)
            {
                v2 = int.Parse((string)parameter);
            }

            // Example: value 5, parameter "3" and Greater yield TrueValue. AndEqual acts as Equal,
            // and AndNotZero ignores the parameter.
            switch (CompareMode)
            {
                case CompareMode.Equal:
                    res = (v1 == v2);
                    break;
                case CompareMode.NotEqual:
                    res = (v1 != v2);
                    break;
                case CompareMode.Greater:
                    res = (v1 > v2);
                    break;
                case CompareMode.GreaterOrEqual:
                    res = (v1 >= v2);
                    break;
                case CompareMode.Less:
                    res = (v1 < v2);
                    break;
                case CompareMode.LessOrEqual:
                    res = (v1 <= v2);
                    break;
                case CompareMode.AndEqual:
                    res = (v1 == v2);
                    break;
                case CompareMode.AndNotZero:
                    res = (v1 != 0);
                    break;
            }

            if (res == false)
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
        
        public CompareMode CompareMode
        {
            get { return _mode; }
            set { _mode = value; }
        }
    }
}
