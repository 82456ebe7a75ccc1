/*
 * Turns a group name into a RadioButton labelled with that name. One button per name is cached in
 * this converter instance, so the same name always returns the same control. A null value throws,
 * because Dictionary rejects null keys. ConvertBack is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using Telranix.SolneVo.Controls;

namespace Telranix.SolneVo.PhotoStudio.Controls.Converters;

public class GroupNameToRadioButtonConverter : IValueConverter
{
    private Dictionary<string, RadioButton> _buttons;

    public GroupNameToRadioButtonConverter()
    {
        _buttons = new Dictionary<string, RadioButton>();
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var groupName = (string)value;
        if (!_buttons.TryGetValue(groupName, out RadioButton radioButton))
        {
            // A local MinWidth of 0 takes precedence over any minimum width a style sets.
            radioButton = new RadioButton { Content = groupName, MinWidth = 0 };
            _buttons.Add(groupName, radioButton);
        }
        return radioButton;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
