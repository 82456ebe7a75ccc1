/*
 * Shows an element when the bound value is not null and collapses it otherwise, with the parameter
 * able to invert that.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    public class NonNullToVisibilityConverter : ValueConverterBase
    {
        public override System.Object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return ConverterHelper.GetConditionalVisibility(value != null, parameter, false);
        }
    }
}
