/*
 * A WPF converter that maps each selection type to its own fixed color for display and supports
 * conversion in one direction only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

using Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.ValueConverters;

public class SelectionTypeToColorConverter : IValueConverter
{
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
	{
		if (value is SelectionType selectionType)
		{
			// Any enum value other than the three listed falls to black.
			return selectionType switch
			{
				SelectionType.Background => Color.FromRgb(223, 0, 36),
				SelectionType.Edge => Color.FromRgb(255, 185, 0),
				SelectionType.Foreground => Color.FromRgb(0, 159, 61),
				_ => Colors.Black,
			};
		}

		// A value that isn't a SelectionType, null included, gets the Background color rather than
		// black.
		return Color.FromRgb(223, 0, 36);
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
	{
		// Binding back from a color to a selection type is unsupported and throws.
		throw new NotSupportedException();
	}
}
