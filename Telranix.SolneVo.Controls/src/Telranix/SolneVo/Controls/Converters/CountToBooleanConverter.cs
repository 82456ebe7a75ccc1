/*
 * Compares an integer bound value with an integer taken from the converter parameter and returns
 * the result as a boxed bool, with the comparison chosen by CompareMode. Subclasses call this
 * Convert and turn its bool into other values.
 */
using System;
using System.Windows;
using System.Globalization;

namespace Telranix.SolneVo.Controls.Converters
{
    public class CountToBooleanConverter : ValueConverterBase
    {
        /// <summary>
        /// NotEqual is the default, so with no parameter the threshold is 0 and the result reads as
        /// "count is not zero".
        /// </summary>
        public CountToBooleanConverter()
        {
            CompareMode = CompareMode.NotEqual;
        }

        private CompareMode _mode;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = false;

            // Any value that is not an int, including null, counts as 0.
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

            // Example: value 3, parameter "2" and Greater give 3 > 2, so true. A mode outside
            // these cases leaves result false.
            switch (CompareMode)
            {
                case CompareMode.Equal:
                    result = (v1 == v2);
                    break;
                case CompareMode.NotEqual:
                    result = (v1 != v2);
                    break;
                case CompareMode.Greater:
                    result = (v1 > v2);
                    break;
                case CompareMode.GreaterOrEqual:
                    result = (v1 >= v2);
                    break;
                case CompareMode.Less:
                    result = (v1 < v2);
                    break;
                case CompareMode.LessOrEqual:
                    result = (v1 <= v2);
                    break;
                // AndEqual gives the same answer as Equal here, and AndNotZero ignores the
                // parameter and only tests the value.
                case CompareMode.AndEqual:
                    result = (v1 == v2);
                    break;
                case CompareMode.AndNotZero:
                    result = (v1 != 0);
                    break;
            }

            return result;
        }
        
        public CompareMode CompareMode
        {
            get { return _mode; }
            set { _mode = value; }
        }
    }
}
