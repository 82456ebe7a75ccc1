/*
 * Holds the settings for a detail pass over a chained source: edge threshold, edge blur radius,
 * two sigma values, and a square kernel formed from an optional one-dimensional unsharp mask. The
 * constructor narrows the doubles to float and builds the kernel, and CopyCore carries every field
 * to clones.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class DetailedBitmap : ChainedBitmap
{
	private float _edgeThreshold;

	private float _edgeBlurRadius;

	private float[] _unsharpKernel;

	private float _sigmaVal;

	private float _sigmaPos;

	private int _unsharpMaskSize;

	protected DetailedBitmap()
	{
	}

	public DetailedBitmap(BitmapSource source, float[] unsharpMask, double edgeThreshold, double edgeBlurRadius, double sigmaVal, double sigmaPos)
		: base(source)
	{
		_edgeThreshold = (float)edgeThreshold;
		_edgeBlurRadius = (float)edgeBlurRadius;
		_sigmaPos = (float)sigmaPos;
		_sigmaVal = (float)sigmaVal;
		// Without a mask the kernel stays null and its size stays 0.
		if (unsharpMask == null)
		{
			return;
		}
		// The kernel is size by size with size equal to the mask length, stored row by row.
		_unsharpMaskSize = unsharpMask.Length;
		_unsharpKernel = new float[unsharpMask.Length * unsharpMask.Length];
		int row = 0;
		int index = 0;
		while (row < unsharpMask.Length)
		{
			for (int i = 0; i < unsharpMask.Length; i++)
			{
				// Entry (row, i) holds mask[row] * mask[i]. A mask of {1, 2} gives {1, 2, 2,
				// 4}.
				_unsharpKernel[index] = unsharpMask[i] * unsharpMask[row];
				index++;
			}
			row++;
		}
	}

	public DetailedBitmap Clone()
	{
		return (DetailedBitmap)base.Clone();
	}

	public DetailedBitmap CloneCurrentValue()
	{
		return (DetailedBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		DetailedBitmap detailedBitmap = (DetailedBitmap)sourceBitmap;
		_edgeThreshold = detailedBitmap._edgeThreshold;
		_edgeBlurRadius = detailedBitmap._edgeBlurRadius;
		// Only the array reference is copied, so the clone and its source share one kernel array.
		_unsharpKernel = detailedBitmap._unsharpKernel;
		_sigmaVal = detailedBitmap._sigmaVal;
		_sigmaPos = detailedBitmap._sigmaPos;
		_unsharpMaskSize = detailedBitmap._unsharpMaskSize;
	}
}
