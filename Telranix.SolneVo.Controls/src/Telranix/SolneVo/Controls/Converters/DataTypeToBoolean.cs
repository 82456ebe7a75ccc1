using System;
using System.Globalization;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>
    /// Converts a value of type to a boolean.
    /// </summary>
    public class DataTypeToBoolean : ValueConverterBase
    {
        private DataTypeNegation _Negation;

        /// <summary>
        /// Gets or sets the negation to use for value.
        /// </summary>
        /// <value>
        /// The negation.
        /// </value>
        public DataTypeNegation Negation
        {
            get
            {
                return this._Negation;
            }

            set
            {
                this._Negation = value;
            }
        }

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
            // Convert parameter to expected type 
            Type expectedType = null;
            // A Type parameter is used as it is. Any other parameter contributes its runtime type,
            // so an instance works as a sample of the expected type.
            Type expectedTypeAsType = parameter as Type;

            if (expectedTypeAsType != null)
            {
                expectedType = expectedTypeAsType;
            }
            else
            {
                expectedType = parameter.GetType();
            }

            // A null value yields false even when Negation is Inverse, because there is no type to
            // compare.
            if (null == value)
            {
                return false;
            }

            Type valueType = value.GetType();
            // This is an exact type match, so derived types and interfaces do not count. For
            // example, typeof(object) matches only plain object instances.
            bool ret = (expectedType == valueType);

            // Negation.Inverse inverts the result.
            return (this.Negation == DataTypeNegation.Normal) ? ret : !ret;
        }
    }
}
