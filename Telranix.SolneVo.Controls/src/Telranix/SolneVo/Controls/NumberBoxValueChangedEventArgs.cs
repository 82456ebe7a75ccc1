/*
 * Carries the old and new double values of a change as event data, both fixed when the object is
 * constructed.
 */
using System;

namespace Telranix.SolneVo.Controls
{
	public sealed class NumberBoxValueChangedEventArgs : EventArgs
	{
		private readonly double m_oldValue;

		private readonly double m_newValue;

		public double NewValue => m_newValue;

		public double OldValue => m_oldValue;

		public NumberBoxValueChangedEventArgs(double oldValue, double newValue)
		{
			m_oldValue = oldValue;
			m_newValue = newValue;
		}
	}
}
