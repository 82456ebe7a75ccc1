/*
 * Converts between a value and a slider position along the curve value = A + B·e^(C·t), with
 * constants fitted so that positions 0, 0.5 and 1 give min, mid and max. Convert gives the
 * position and ConvertBack gives the value.
 */
using System;
using System.Windows.Data;

namespace Telranix.SolneVo.Controls
{
	public class LogSliderConverter : IValueConverter
	{
		private double m_AValue;

		private double m_BValue;

		private double m_CValue;

		public LogSliderConverter(double min, double mid, double max)
		{
			// The shared denominator is zero when mid lies exactly halfway between min and max.
			m_AValue = (min * max - mid * mid) / (min - 2.0 * mid + max);
			m_BValue = (mid - min) * (mid - min) / (min - 2.0 * mid + max);
			m_CValue = 2.0 * Math.Log((max - mid) / (mid - min));
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return Math.Log(((double)value - m_AValue) / m_BValue) / m_CValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			return m_AValue + m_BValue * Math.Exp(m_CValue * (double)value);
		}
	}
}
