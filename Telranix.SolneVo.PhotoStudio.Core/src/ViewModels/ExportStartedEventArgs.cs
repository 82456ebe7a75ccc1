/*
 * Announces an export start, with whether its progress is indeterminate and whether it can be
 * cancelled. Because it is a CancelEventArgs, handlers may set Cancel.
 */
using System.ComponentModel;

namespace Telranix.SolneVo.PhotoStudio.Core.ViewModels
{
	public class ExportStartedEventArgs : CancelEventArgs
	{
		private readonly bool isIndeterminate;

		private readonly bool isCancellable;

		public bool IsInterderminate
		{
			get
			{
				return isIndeterminate;
			}
		}

		public bool IsCancellable
		{
			get
			{
				return isCancellable;
			}
		}

		public ExportStartedEventArgs(bool isInterderminate, bool isCancellable)
		{
			isIndeterminate = isInterderminate;
			this.isCancellable = isCancellable;
		}
	}
}
