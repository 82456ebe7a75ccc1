/*
 * Holds split-toning settings for a chained bitmap: a hue and saturation for shadows, another pair
 * for highlights, and a balance, all narrowed from double to float.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class SplitTonedBitmap : ChainedBitmap
{
	private float _shadowHue;

	private float _shadowSaturation;

	private float _highlightHue;

	private float _highlightSaturation;

	private float _balance;

	/// <summary>
	/// Selects the processing route; the constructor does not set it, so it keeps its default
	/// value.
	/// </summary>
	private CodePath _codePath;

	protected SplitTonedBitmap()
	{
	}

	public SplitTonedBitmap(BitmapSource source, double shadowHue, double shadowSaturation, double highlightHue, double highlightSaturation, double balance)
		: base(source)
	{
		_shadowHue = (float)shadowHue;
		_shadowSaturation = (float)shadowSaturation;
		_highlightHue = (float)highlightHue;
		_highlightSaturation = (float)highlightSaturation;
		_balance = (float)balance;
	}

	public CodePath CodePath
	{
		get
		{
			return _codePath;
		}
		set
		{
			_codePath = value;
		}
	}

	/// <summary>
	/// Narrows the base clone to this type.
	/// </summary>
	public new SplitTonedBitmap Clone()
	{
		return (SplitTonedBitmap)base.Clone();
	}

	public new SplitTonedBitmap CloneCurrentValue()
	{
		return (SplitTonedBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		// The base state is copied before the five tone settings.
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		SplitTonedBitmap splitTonedBitmap = (SplitTonedBitmap)sourceBitmap;
		_shadowHue = splitTonedBitmap._shadowHue;
		_shadowSaturation = splitTonedBitmap._shadowSaturation;
		_highlightHue = splitTonedBitmap._highlightHue;
		_highlightSaturation = splitTonedBitmap._highlightSaturation;
		_balance = splitTonedBitmap._balance;
	}
}
