/*
 * Holds three per-channel lookup tables, an extra-entry flag and a CodePath on top of a chained
 * source, and carries the tables and flag into clones.
 */
using System;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class ToneMapedBitmap : ChainedBitmap
{
	private Array m_redTable;

	private Array m_greenTable;

	private Array m_blueTable;

	private bool m_hasExtraEntry;

	private CodePath m_codePath;

	public CodePath CodePath
	{
		get
		{
			return m_codePath;
		}
		set
		{
			m_codePath = value;
		}
	}

	protected ToneMapedBitmap()
	{
	}

	public ToneMapedBitmap(BitmapSource source, Array redTable, Array greenTable, Array blueTable, bool hasExtraEntry = false)
		: base(source)
	{
		m_redTable = redTable;
		m_greenTable = greenTable;
		m_blueTable = blueTable;
		m_hasExtraEntry = hasExtraEntry;
	}

	/// <summary>
	/// Returns the base clone cast to this type; the fields come across through CopyCore.
	/// </summary>
	public new ToneMapedBitmap Clone()
	{
		return (ToneMapedBitmap)base.Clone();
	}

	public new ToneMapedBitmap CloneCurrentValue()
	{
		return (ToneMapedBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		ToneMapedBitmap toneMapedBitmap = (ToneMapedBitmap)sourceBitmap;
		// The table arrays are shared by reference, so a clone and its source see the same
		// entries.
		m_redTable = toneMapedBitmap.m_redTable;
		m_greenTable = toneMapedBitmap.m_greenTable;
		m_blueTable = toneMapedBitmap.m_blueTable;
		m_hasExtraEntry = toneMapedBitmap.m_hasExtraEntry;
	}
}
