/*
 * Carries a progress percentage and optional caller state, plus a Cancel flag that handlers can
 * set and the raiser can read back.
 */
using System;

namespace Telranix.SolneVo.PhotoStudio.Core.ViewModels
{
	public class ProgressEventArgs : EventArgs
	{
		private readonly int percentage;

		private readonly object state;

		private bool userStateToken;

		public int Percentage
		{
			get
			{
				return percentage;
			}
		}

		public bool IsIndeterminate
		{
			get
			{
				// Any negative percentage, such as -1, means the progress is unknown.
				return Percentage < 0;
			}
		}

		public object UserState
		{
			get
			{
				return state;
			}
		}

		public bool Cancel
		{
			get
			{
				return userStateToken;
			}
			set
			{
				userStateToken = value;
			}
		}

		public ProgressEventArgs(int percentage, object state)
		{
			this.percentage = percentage;
			this.state = state;
		}
	}
}
