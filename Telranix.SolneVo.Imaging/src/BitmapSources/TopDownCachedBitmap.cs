/*
 * Wraps a source with a frozen row buffer as wide as the source, together with settings for
 * parallel reads, tile width and progress reporting. Disposal releases that buffer.
 */
using Telranix.SolneVo.Controls;
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class TopDownCachedBitmapProgressEventArgs : CancelEventArgs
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

public class TopDownCachedBitmap : ChainedBitmap
{
	private bool m_isParallel;

	private int m_readMinY;

	private IppMemoryBitmap m_bitmapBuffer;

	private int m_tileWidth;

	private bool m_hasError;

	private int m_percentage;

	public event TypedEventHandler<TopDownCachedBitmap, TopDownCachedBitmapProgressEventArgs> ProgressPercentageChanged;

	protected TopDownCachedBitmap()
	{
	}

	public TopDownCachedBitmap(BitmapSource source, int bufferSizeInRows, bool isParallel = true, int tileWidth = 4096)
		: base(source)
	{
		m_isParallel = isParallel;
		m_tileWidth = tileWidth;
		// The buffer never exceeds the image height: 512 requested rows on a 300-row source give
		// 300 rows.
		int bufferRows = Math.Min(bufferSizeInRows, source.PixelHeight);
		m_bitmapBuffer = new IppMemoryBitmap(source.PixelWidth, bufferRows, source.Format, 0);
		// Starts the read window one buffer height above row 0, for example at -300.
		m_readMinY = -m_bitmapBuffer.PixelHeight;
		m_bitmapBuffer.Freeze();
	}

	protected override void DisposeManagedResources()
	{
		// The buffer is released before the base class tears down the chain.
		m_bitmapBuffer.Dispose();
		base.DisposeManagedResources();
	}
}
