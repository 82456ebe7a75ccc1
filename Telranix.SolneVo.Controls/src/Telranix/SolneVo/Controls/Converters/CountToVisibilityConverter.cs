/*
 * Maps the inherited count comparison to a Visibility: true shows the element, and false gives
 * Collapsed, or Hidden when PrefersHidden is set so the element keeps its layout space.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
    public class CountToVisibilityConverter : CountToBooleanConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With the inherited NotEqual default and no parameter, a count of 0 gives Collapsed.
            return (bool)base.Convert(value, targetType, parameter, culture) ?
                Visibility.Visible : (PrefersHidden ? Visibility.Hidden : Visibility.Collapsed);
        }

        private bool _preferHidden;

        public bool PrefersHidden
        {
            get { return _preferHidden; }
            set { _preferHidden = value; }
        }
    }
}
