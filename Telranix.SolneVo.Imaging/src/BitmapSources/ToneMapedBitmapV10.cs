/*
 * Tone-maps like the table-based versions, but builds its tables lazily. The first pixel request
 * forces the red, green and blue tables. The colour channels are then remapped in place, and alpha
 * is left as the source gave it. If no colour table has entries, the source pixels pass through
 * unmapped.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class ToneMapedBitmapV10 : ChainedBitmap
{
	private Lazy<dng_1d_table> m_masterTable;

	private Lazy<dng_1d_table> m_redTable;

	private Lazy<dng_1d_table> m_greenTable;

	private Lazy<dng_1d_table> m_blueTable;

	private Lazy<dng_1d_table> m_alphaTable;

	protected ToneMapedBitmapV10()
	{
	}

	public ToneMapedBitmapV10(BitmapSource source, Lazy<dng_1d_table> masterTable, Lazy<dng_1d_table> redTable, Lazy<dng_1d_table> greenTable, Lazy<dng_1d_table> blueTable, Lazy<dng_1d_table> alphaTable)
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
		Int32Rect rect = sourceRect.OffsetTo(0, 0);
		// Reading Value builds each table on first use and reuses it on later requests.
		dng_1d_table redTable = m_redTable.Value;
		dng_1d_table greenTable = m_greenTable.Value;
		dng_1d_table blueTable = m_blueTable.Value;
		// One length serves all three channels, taken from the first non-null table. For example,
		// a null red table and a green table of 1024 entries give 1024.
		int tableSize = redTable?.Count ?? greenTable?.Count ?? blueTable?.Count ?? 0;
		if (tableSize != 0)
		{
			nint[] tables = new nint[3]
			{
				redTable?.Table ?? nint.Zero,
				greenTable?.Table ?? nint.Zero,
				blueTable?.Table ?? nint.Zero
			};
			IPP.Table_32f_AC4IR(buffer, stride, rect, tables, tableSize);
		}
	}

	public new ToneMapedBitmapV10 Clone()
	{
		return (ToneMapedBitmapV10)base.Clone();
	}

	public new ToneMapedBitmapV10 CloneCurrentValue()
	{
		return (ToneMapedBitmapV10)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		ToneMapedBitmapV10 toneMapedBitmapV = (ToneMapedBitmapV10)sourceBitmap;
		// The clone shares these Lazy objects, so a table built for one is reused by the other.
		m_redTable = toneMapedBitmapV.m_redTable;
		m_greenTable = toneMapedBitmapV.m_greenTable;
		m_blueTable = toneMapedBitmapV.m_blueTable;
	}
}
