using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls.Converters
{
    /// <summary>
    /// Scales corner radius.
    /// </summary>
    public class CornerRadiusFilterConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// Identifies the <see cref="Filter"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(CornerRadiusFilterKind), typeof(CornerRadiusFilterConverter), new PropertyMetadata(CornerRadiusFilterKind.None));

        /// <summary>
        /// Identifies the <see cref="Scale"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScaleProperty = DependencyProperty.Register("Scale", typeof(double), typeof(CornerRadiusFilterConverter), new PropertyMetadata(1.0));

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns <c>null</c> (<b>Nothing</b> in Visual Basic), the valid null value is used.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed CornerRadius, and null or another type throws here.
            // CornerRadius is a struct, so the edits below change only this local copy.
            var radius = (CornerRadius)value;

            // Scale
            var scale = this.Scale;
            // A NaN scale skips scaling instead of turning every corner into NaN. Example: corners
            // of 8 with Scale 0.5 become 4.
            if (!double.IsNaN(scale))
            {
                radius.TopLeft *= scale;
                radius.TopRight *= scale;
                radius.BottomRight *= scale;
                radius.BottomLeft *= scale;
            }

            // Convert
            var filterKind = this.Filter;

            // Scaling happens before filtering, so the value kinds return the already scaled
            // corner. Those two kinds return a double, not a CornerRadius, so the binding target
            // must accept a double.
            switch (filterKind)
            {
                case CornerRadiusFilterKind.TopLeftValue:
                case CornerRadiusFilterKind.BottomRightValue:
                    return ConvertToDouble(radius, filterKind);

                default:
                    return Convert(radius, filterKind);
            }
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="radius">The corner radius.</param>
        /// <param name="filterKind">The filter kind.</param>
        /// <returns>A converted value. If the method returns <c>null</c>, the valid null value is used.</returns>
        public static CornerRadius Convert(CornerRadius radius, CornerRadiusFilterKind filterKind)
        {
            // None, and any kind not listed below, returns the radius unchanged.
            var ret = radius;

            switch (filterKind)
            {
                // Side kinds keep the two corners on that side. Example: Top applied to (4,4,4,4)
                // gives (4,4,0,0).
                case CornerRadiusFilterKind.Top:
                    ret.BottomLeft = 0;
                    ret.BottomRight = 0;
                    break;
                case CornerRadiusFilterKind.Right:
                    ret.TopLeft = 0;
                    ret.BottomLeft = 0;
                    break;
                case CornerRadiusFilterKind.Bottom:
                    ret.TopLeft = 0;
                    ret.TopRight = 0;
                    break;
                case CornerRadiusFilterKind.Left:
                    ret.TopRight = 0;
                    ret.BottomRight = 0;
                    break;
                // Corner kinds keep a single corner and zero the other three.
                case CornerRadiusFilterKind.TopLeft:
                    ret.BottomLeft = 0;
                    ret.BottomRight = 0;
                    ret.TopRight = 0;
                    break;
                case CornerRadiusFilterKind.TopRight:
                    ret.TopLeft = 0;
                    ret.BottomLeft = 0;
                    ret.BottomRight = 0;
                    break;
                case CornerRadiusFilterKind.BottomRight:
                    ret.TopLeft = 0;
                    ret.TopRight = 0;
                    ret.BottomLeft = 0;
                    break;
                case CornerRadiusFilterKind.BottomLeft:
                    ret.TopLeft = 0;
                    ret.TopRight = 0;
                    ret.BottomRight = 0;
                    break;
            }

            return ret;
        }

        private double ConvertToDouble(CornerRadius value, CornerRadiusFilterKind filterKind)
        {
            // Convert to double
            switch (filterKind)
            {
                case CornerRadiusFilterKind.TopLeftValue:
                    return value.TopLeft;
                case CornerRadiusFilterKind.BottomRightValue:
                    return value.BottomRight;
                default:
                    // Convert passes only the two value kinds here, so this branch is not reached
                    // from it.
                    return 0;
            }
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns <c>null</c> (<b>Nothing</b> in Visual Basic), the valid null value is used.</returns>
        /// <exception cref="NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets the filter.
        /// </summary>
        /// <value>
        /// The filter. The default value is <c>CornerRadiusFilterKind.None</c>.
        /// </value>
        public CornerRadiusFilterKind Filter
        {
            get
            {
                return (CornerRadiusFilterKind)this.GetValue(FilterProperty);
            }

            set
            {
                this.SetValue(FilterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the scale factor.
        /// </summary>
        /// <value>
        /// The scale factor. The default value is 1.0.
        /// </value>
        public double Scale
        {
            get
            {
                return (double)this.GetValue(ScaleProperty);
            }

            set
            {
                this.SetValue(ScaleProperty, value);
            }
        }
    }
}
