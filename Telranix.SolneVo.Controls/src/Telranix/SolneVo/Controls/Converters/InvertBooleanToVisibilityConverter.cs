/*
 * Shows an element when the bound bool is false and hides it when true. The Hidden property
 * chooses Hidden instead of Collapsed.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    public class InvertBooleanToVisibilityConverter : ValueConverterBase
    {
        private bool _Hidden;
        public override System.Object Convert(object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // The fixed "Not" always inverts, and the binding parameter is ignored: true becomes
            // Collapsed and false becomes Visible.
            var visibility = ConverterHelper.GetConditionalVisibility(ConverterHelper.GetBool(value), "Not", false);

            if(Hidden && visibility == Visibility.Collapsed)
                visibility = Visibility.Hidden;

            return visibility;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible maps back to false. Hidden and Collapsed map back to true.
            bool visible = ConverterHelper.IsVisible(value);
            if (ConverterHelper.GetInvert("Not"))
            {
                visible = !visible;
            }
            return visible;
        }

        public bool Hidden
        {
            get => _Hidden;

            set => _Hidden = value;
        }
    }
}
