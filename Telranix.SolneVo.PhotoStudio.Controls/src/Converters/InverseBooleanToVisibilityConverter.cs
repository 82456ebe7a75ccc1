/*
 * Inverts BooleanToVisibilityConverter: true gives Collapsed, and false or null gives Visible,
 * since the inner converter maps those to Collapsed. ConvertBack turns Visible into false and
 * anything else into true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters;

public class InverseBooleanToVisibilityConverter : IValueConverter
{
    private BooleanToVisibilityConverter btvc = new BooleanToVisibilityConverter();

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return btvc.Convert(value, targetType, parameter, culture) as Visibility? == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return !(bool)btvc.ConvertBack(value, targetType, parameter, culture);
    }
}
