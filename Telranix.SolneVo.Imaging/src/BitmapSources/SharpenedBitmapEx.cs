/*
 * Holds an unsharp-mask sharpening setup whose 2D kernel is the outer product of a 1D mask, stored
 * row by row.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class SharpenedBitmapEx : ChainedBitmap
{
	private float _threshold;

	private float _amount;

	private float[] _kernel;

	private int _kernelDim;

	private SharpenedBitmapEx()
	{
	}

	public SharpenedBitmapEx(BitmapSource source, float[] unsharpMask, double amount, double radius)
		: base(source)
	{
		_kernelDim = unsharpMask.Length;
		_kernel = new float[unsharpMask.Length * unsharpMask.Length];
		int i = 0;
		int index = 0;
		for (; i < unsharpMask.Length; i++)
		{
			for (int j = 0; j < unsharpMask.Length; j++)
			{
				// Row i, column j holds mask[i] * mask[j]; a mask {1,2,1} gives a 3x3 kernel whose
				// centre is 4.
				_kernel[index] = unsharpMask[j] * unsharpMask[i];
				index++;
			}
		}
		_amount = (float)amount;
		_threshold = (float)radius;
	}
}
