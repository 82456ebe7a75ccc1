/*
 * Chains the converters held in this list. Convert feeds each result to the next converter in list
 * order, and ConvertBack runs them in reverse order. Every converter gets the same target type,
 * parameter and culture, and an empty group returns the value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters;

public class ValueConverterGroup : List<IValueConverter>, IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Enumerable.Reverse(this).Aggregate(value, (current, converter) => converter.ConvertBack(current, targetType, parameter, culture));
    }
}
