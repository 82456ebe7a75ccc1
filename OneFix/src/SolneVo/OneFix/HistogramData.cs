using System;
using System.ComponentModel;
using Telranix.SolneVo.Core.Mvvm;

namespace SolneVo.OneFix.ViewModels
{
	/// <summary>
	/// A histogram channel shown by the shell; notifies when its values are replaced.
	/// </summary>
	public class HistogramChannel : NotificationObject
	{
		private readonly HistogramData _owner;
		private int[] _valuesArray;

		internal HistogramChannel(HistogramData owner)
		{
			_owner = owner;
		}

		public int[] ValuesArray
		{
			get { return _valuesArray; }
			set
			{
				_valuesArray = value;
				if (!_owner.IsSuspended)
					RaisePropertyChanged(nameof(ValuesArray));
			}
		}
	}

	/// <summary>
	/// The histogram the shell shows. SuspendNotifications holds the channel notifications back
	/// until the returned token is disposed; then one change is raised for the whole histogram
	/// (not one per channel).
	/// </summary>
	public class HistogramData : NotificationObject
	{
		private int _suspendCount;

		public HistogramData()
		{
			Alpha = new HistogramChannel(this);
			Red = new HistogramChannel(this);
			Green = new HistogramChannel(this);
			Blue = new HistogramChannel(this);
			RedThumb = new HistogramChannel(this);
			GreenThumb = new HistogramChannel(this);
			BlueThumb = new HistogramChannel(this);
		}

		public HistogramChannel Alpha { get; }
		public HistogramChannel Red { get; }
		public HistogramChannel Green { get; }
		public HistogramChannel Blue { get; }
		public HistogramChannel RedThumb { get; }
		public HistogramChannel GreenThumb { get; }
		public HistogramChannel BlueThumb { get; }

		internal bool IsSuspended
		{
			get { return _suspendCount > 0; }
		}

		public IDisposable SuspendNotifications()
		{
			_suspendCount++;
			return new ResumeToken(this);
		}

		private void Resume()
		{
			if (--_suspendCount > 0)
				return;
			RaisePropertyChanged(string.Empty);
		}

		private sealed class ResumeToken : IDisposable
		{
			private HistogramData _owner;

			public ResumeToken(HistogramData owner)
			{
				_owner = owner;
			}

			public void Dispose()
			{
				_owner?.Resume();
				_owner = null;
			}
		}
	}
}
