/*
 * Reads the source tile through the chain, then maps all four float channels of every pixel in
 * place through per-channel lookup tables. A missing table is passed as a zero pointer. Clones
 * share the same table objects.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class ToneMapedBitmap2 : ChainedBitmap
{
	private dng_1d_table m_masterTable;

	private dng_1d_table m_redTable;

	private dng_1d_table m_greenTable;

	private dng_1d_table m_blueTable;

	private dng_1d_table m_alphaTable;

	protected ToneMapedBitmap2()
	{
	}

	public ToneMapedBitmap2(BitmapSource source, dng_1d_table masterTable, dng_1d_table redTable, dng_1d_table greenTable, dng_1d_table blueTable, dng_1d_table alphaTable)
		: base(source)
	{
		m_masterTable = masterTable;
		m_redTable = redTable;
		m_greenTable = greenTable;
		m_blueTable = blueTable;
		m_alphaTable = alphaTable;
	}

	protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
		// The buffer holds only the requested tile, so the mapping starts at the buffer's own
		// origin: a rect at (40, 80) becomes (0, 0) with the same size.
		Int32Rect rect = sourceRect.OffsetTo(0, 0);
		// 256 is passed as the table length for every channel.
		IPP.Table_32f_C4IR(buffer, stride, rect, new nint[4]
		{
			(m_redTable != null) ? m_redTable.Table : nint.Zero,
			(m_greenTable != null) ? m_greenTable.Table : nint.Zero,
			(m_blueTable != null) ? m_blueTable.Table : nint.Zero,
			(m_alphaTable != null) ? m_alphaTable.Table : nint.Zero
		}, 256);
	}

	public new ToneMapedBitmap2 Clone()
	{
		return (ToneMapedBitmap2)base.Clone();
	}

	public new ToneMapedBitmap2 CloneCurrentValue()
	{
		return (ToneMapedBitmap2)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		ToneMapedBitmap2 toneMapedBitmap = (ToneMapedBitmap2)sourceBitmap;
		// Copies references only; the tables themselves are not duplicated.
		m_redTable = toneMapedBitmap.m_redTable;
		m_greenTable = toneMapedBitmap.m_greenTable;
		m_blueTable = toneMapedBitmap.m_blueTable;
		m_alphaTable = toneMapedBitmap.m_alphaTable;
		m_masterTable = toneMapedBitmap.m_masterTable;
	}
}
