using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>
    /// Duplicates an element.
    /// </summary>
    public class CloneConverter : IValueConverter
    {
        private bool _Freeze;

        /// <summary>
        /// Gets or sets a value indicating whether to freeze to cloned element.
        /// </summary>
        /// <value>
        /// <c>true</c> to freeze the cloned element; otherwise, <c>false</c>.
        /// </value>
        public bool Freeze
        {
            get
            {
                return _Freeze;
            }

            set
            {
                _Freeze = value;
            }
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <c>null</c>, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and non-freezable values pass through as the same instance.
            Freezable freezableValue = value as Freezable;

            if (freezableValue != null)
            {
                // CloneCurrentValue copies the current, possibly animated, values, so the result
                // is detached from the source object.
                Freezable cloneValue = freezableValue.CloneCurrentValue();

                if (this.Freeze && cloneValue.CanFreeze)
                {
                    // Freeze throws when an object cannot be frozen, hence the CanFreeze check. A
                    // clone that cannot be frozen is returned unfrozen.
                    cloneValue.Freeze();
                }

                return cloneValue;
            }

            return value;
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns <c>null</c>, the valid null value is used.
        /// </returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a clone cannot be mapped back to its source.
            throw new NotSupportedException();
        }
    }
}
