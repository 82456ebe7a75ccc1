/*
 * Stores unsharp-mask settings plus an amount for a chained source, expands the 1D kernel into a
 * square 2D kernel, and passes every setting on to clones.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class UnsharpMaskBitmap2 : ChainedBitmap
{
	private float m_edgeThreshold;

	private float m_edgeBlurRadius;

	private float[] m_mask;

	private int m_maskDim;

	private UnsharpMaskFlag m_flag;

	private float m_amount;

	protected UnsharpMaskBitmap2()
	{
	}

	public UnsharpMaskBitmap2(BitmapSource source, float[] unsharpMask, double edgeThreshold, double edgeBlurRadius, double amount, UnsharpMaskFlag flag)
		: base(source)
	{
		m_amount = (float)amount;
		m_flag = flag;
		m_edgeThreshold = (float)edgeThreshold;
		m_edgeBlurRadius = (float)edgeBlurRadius;
		// m_maskDim holds the side length n of the n*n kernel built below.
		m_maskDim = unsharpMask.Length;
		// Outer product of the vector with itself: a 5-entry vector gives 25 entries, with [row*5
		// + i] = v[i]*v[row]. An empty vector gives an empty kernel.
		m_mask = new float[unsharpMask.Length * unsharpMask.Length];
		int row = 0;
		int index = 0;
		while (row < unsharpMask.Length)
		{
			for (int i = 0; i < unsharpMask.Length; i++)
			{
				m_mask[index] = unsharpMask[i] * unsharpMask[row];
				index++;
			}
			row++;
		}
	}

	public new UnsharpMaskBitmap2 Clone()
	{
		return (UnsharpMaskBitmap2)base.Clone();
	}

	public new UnsharpMaskBitmap2 CloneCurrentValue()
	{
		return (UnsharpMaskBitmap2)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		UnsharpMaskBitmap2 source = (UnsharpMaskBitmap2)sourceBitmap;
		m_edgeThreshold = source.m_edgeThreshold;
		m_edgeBlurRadius = source.m_edgeBlurRadius;
		// The clone and its source share one kernel array.
		m_mask = source.m_mask;
		m_maskDim = source.m_maskDim;
		m_flag = source.m_flag;
		m_amount = source.m_amount;
	}
}
