/*
 * Passes each pixel request straight to the chained source, then turns the request's top row into
 * a fraction of the image height. It raises ProgressPercentageChanged only when that row enters a
 * new one of m_steps equal bands. A handler that sets Cancel stops every later copy.
 */
using Telranix.SolneVo.Controls;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class SaveReportProgressBitmapProgressEventArgs : CancelEventArgs
{
	private int progress;

	public int Progress
	{
		get
		{
			return progress;
		}
		set
		{
			progress = value;
		}
	}
}

public class SaveReportProgressBitmap : ChainedBitmap
{
	/// <summary>
	/// Once true, CopyPixelsCore returns at once and leaves the caller's buffer unfilled.
	/// </summary>
	private bool m_hasError;

	private int m_lastProgress;

	private readonly int m_steps;

	public event TypedEventHandler<SaveReportProgressBitmap, SaveReportProgressBitmapProgressEventArgs> ProgressPercentageChanged;

	protected SaveReportProgressBitmap()
	{
	}

	public SaveReportProgressBitmap(BitmapSource source, int steps = 10)
		: base(source)
	{
		m_steps = steps;
	}

	protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		if (!m_hasError)
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
			// Example: PixelHeight 101, Y 37 and 10 steps give fraction 0.37, band 3 and Progress
			// 37. Rows in band 0 never fire, because m_lastProgress starts at 0.
			double fraction = (double)sourceRect.Y / (double)(PixelHeight - 1);
			int band = (int)Math.Floor(fraction * (double)m_steps);
			if (m_lastProgress != band)
			{
				m_lastProgress = band;
				SaveReportProgressBitmapProgressEventArgs eventArgs = new SaveReportProgressBitmapProgressEventArgs
				{
					Progress = (int)Math.Round(fraction * 100.0)
				};
				this.ProgressPercentageChanged?.Invoke(this, eventArgs);
				m_hasError |= eventArgs.Cancel;
			}
		}
	}
}
