using System;
using System.Globalization;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>Boolean to value converter.</summary>
    public class BooleanToValueConverter : ValueConverterBase
    {
        /// <summary>
        /// Both values start null and are plain fields, not dependency properties. They can be set
        /// in XAML but cannot be binding targets.
        /// </summary>
        private object _TrueValue;
        private object _FalseValue;

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns <c>null</c> (<b>Nothing</b> in Visual Basic), the valid null value is used.</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any result other than Visible selects FalseValue. The parameter is handed to the
            // helper, so it can change which of the two values is chosen.
            return ConverterHelper.GetConditionalVisibility(ConverterHelper.GetBool(value), parameter, false) != Visibility.Visible ? this.FalseValue : this.TrueValue;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns <c>null</c>, the valid null value is used.</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Equality uses object.Equals, so a value equal to neither TrueValue nor FalseValue
            // maps to false. A null value maps to true when TrueValue is also null.
            var ret = object.Equals(value, this.TrueValue);

            if (ConverterHelper.GetInvert(parameter))
            {
                ret = !ret;
            }

            return ret;
        }

        /// <summary>
        /// Gets or sets the value to use for <c>true</c>.
        /// </summary>
        /// <value>
        /// The true value.
        /// </value>
        public object TrueValue
        {
            get
            {
                return _TrueValue;
            }

            set
            {
                _TrueValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the value to use for <c>false</c>.
        /// </summary>
        /// <value>
        /// The false value.
        /// </value>
        public object FalseValue
        {
            get
            {
                return _FalseValue;
            }

            set
            {
                _FalseValue = value;
            }
        }
    }
}
