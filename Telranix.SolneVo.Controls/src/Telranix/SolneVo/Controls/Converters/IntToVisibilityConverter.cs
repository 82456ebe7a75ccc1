/*
 * Maps the base class's match to Visible and a mismatch to Collapsed, keeping all of its
 * parameter-matching rules.
 */
using System;
using System.Globalization;
using System.Windows;

namespace Telranix.SolneVo.Controls.Converters
{
	public class IntToVisibilityConverter : IntToBooleanConverter
	{
		#region IValueConverter Members
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool)base.Convert(value, targetType, parameter, culture) ? Visibility.Visible : Visibility.Collapsed;
		}
		#endregion
	}
}
