/*
 * Holds a value and a second bitmap alongside the chained source for a style transfer step.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class StyleTransferBitmap3 : ChainedBitmap
{
	private float _value;

	/// <summary>
	/// Only a reference is kept, so clones share the same bitmap.
	/// </summary>
	private BitmapSource _dest;

	protected StyleTransferBitmap3()
	{
	}

	/// <summary>
	/// The first argument is kept as the extra bitmap, and the second becomes the chained source.
	/// </summary>
	public StyleTransferBitmap3(BitmapSource dest, BitmapSource source, double value)
		: base(source)
	{
		_value = (float)value;
		_dest = dest;
	}

	public new StyleTransferBitmap3 Clone()
	{
		return (StyleTransferBitmap3)base.Clone();
	}

	public new StyleTransferBitmap3 CloneCurrentValue()
	{
		return (StyleTransferBitmap3)base.CloneCurrentValue();
	}

	/// <summary>
	/// The base state, value and the kept bitmap are copied.
	/// </summary>
	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		StyleTransferBitmap3 source = (StyleTransferBitmap3)sourceBitmap;
		_value = source._value;
		_dest = source._dest;
	}
}
