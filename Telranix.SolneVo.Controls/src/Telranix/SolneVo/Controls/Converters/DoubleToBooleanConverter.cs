/*
 * Compares a double bound value with a double taken from the converter parameter and returns the
 * result as a boxed bool, with the comparison chosen by CompareMode. It follows the integer count
 * comparison, except for how text is parsed and how the And modes treat closeness.
 */
using System;
using System.Windows;
using System.Globalization;

namespace Telranix.SolneVo.Controls.Converters
{
    public class DoubleToBooleanConverter : ValueConverterBase
    {
        public DoubleToBooleanConverter()
        {
            // NotEqual is the default, so with no parameter the result reads as "value is not
            // 0.0".
            CompareMode = CompareMode.NotEqual;
        }

        private CompareMode _mode;

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = false;

            // A value that is not a double, including null or a boxed int, counts as 0.0.
            var v1 = 0d;
            if (value is double)
            {
                v1 = (double)value;
            }
            else if (value is double?)
            {
                v1 = ((double?)value).Value;
            }

            var v2 = 0d;
            if (parameter is double)
            {
                v2 = (double)parameter;
            }
            else if (parameter is double?)
            {
                v2 = ((double?)parameter).Value;
            }
            else if (parameter is string)
            {
                // Parsing uses the invariant culture, so a parameter written in markup as "0.5"
                // reads the same under any UI culture. Non-numeric text throws FormatException.
                v2 = double.Parse((string)parameter, CultureInfo.InvariantCulture);
            }

            // Example: value 0.75, parameter "0.5" and Greater give true. Equal and NotEqual
            // compare exactly, so a computed 0.1 + 0.2 is not Equal to "0.3".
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
			    // The And modes go through DoubleUtil.AreClose instead of exact comparison.
			    case CompareMode.AndEqual:
				    result = DoubleUtil.AreClose(v1, v2);
				    break;
			    case CompareMode.AndNotZero:
				    result = !DoubleUtil.AreClose(v1, 0.0);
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
