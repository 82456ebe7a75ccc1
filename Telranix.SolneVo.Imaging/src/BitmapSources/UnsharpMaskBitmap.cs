/*
 * Stores unsharp-mask settings for a chained source, expands the constructor's 1D kernel into a
 * square 2D kernel, and carries every setting, including the LAB flag, into clones.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class UnsharpMaskBitmap : ChainedBitmap
{
	private float m_edgeThreshold;

	private float m_edgeBlurRadius;

	private float[] m_mask;

	private int m_maskDim;

	private UnsharpMaskFlag m_flag;

	private bool m_isLAB;

	public bool IsLAB
	{
		get
		{
			return m_isLAB;
		}
		set
		{
			m_isLAB = value;
		}
	}

	protected UnsharpMaskBitmap()
	{
	}

	public UnsharpMaskBitmap(BitmapSource source, float[] unsharpMask, double edgeThreshold, double edgeBlurRadius, UnsharpMaskFlag flag)
		: base(source)
	{
		m_flag = flag;
		m_edgeThreshold = (float)edgeThreshold;
		m_edgeBlurRadius = (float)edgeBlurRadius;
		m_maskDim = unsharpMask.Length;
		// Builds the kernel row by row as the outer product of the vector with itself, so entry
		// [row*n + i] is v[i]*v[row]. For [1, 2, 1] this gives 1, 2, 1, 2, 4, 2, 1, 2, 1.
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

	public new UnsharpMaskBitmap Clone()
	{
		return (UnsharpMaskBitmap)base.Clone();
	}

	public new UnsharpMaskBitmap CloneCurrentValue()
	{
		return (UnsharpMaskBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		UnsharpMaskBitmap source = (UnsharpMaskBitmap)sourceBitmap;
		m_edgeThreshold = source.m_edgeThreshold;
		m_edgeBlurRadius = source.m_edgeBlurRadius;
		// The kernel array is shared with the clone, not copied.
		m_mask = source.m_mask;
		m_maskDim = source.m_maskDim;
		m_flag = source.m_flag;
		m_isLAB = source.m_isLAB;
	}
}
