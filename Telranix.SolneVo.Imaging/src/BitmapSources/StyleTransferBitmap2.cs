/*
 * Holds, for a chained bitmap, three standard deviations and three means passed in as background
 * statistics and stored in the scene fields, plus a value, all narrowed to float.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class StyleTransferBitmap2 : ChainedBitmap
{
	private float _lStdScene;

	private float _aStdScene;

	private float _bStdScene;

	private float _lMeanScene;

	private float _aMeanScene;

	private float _bMeanScene;

	/// <summary>
	/// Stored as passed; the constructor places no range on it.
	/// </summary>
	private float _value;

	protected StyleTransferBitmap2()
	{
	}

	/// <summary>
	/// Each Bg argument lands in the matching Scene field, with the standard deviations passed
	/// first and the means after them.
	/// </summary>
	public StyleTransferBitmap2(BitmapSource source, double lStdBg, double aStdBg, double bStdBg, double lMeanBg, double aMeanBg, double bMeanBg, double value)
		: base(source)
	{
		_lStdScene = (float)lStdBg;
		_aStdScene = (float)aStdBg;
		_bStdScene = (float)bStdBg;
		_lMeanScene = (float)lMeanBg;
		_aMeanScene = (float)aMeanBg;
		_bMeanScene = (float)bMeanBg;
		_value = (float)value;
	}

	public new StyleTransferBitmap2 Clone()
	{
		return (StyleTransferBitmap2)base.Clone();
	}

	public new StyleTransferBitmap2 CloneCurrentValue()
	{
		return (StyleTransferBitmap2)base.CloneCurrentValue();
	}

	/// <summary>
	/// The base state and the stored statistics and value are copied.
	/// </summary>
	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		StyleTransferBitmap2 source = (StyleTransferBitmap2)sourceBitmap;
		_lStdScene = source._lStdScene;
		_aStdScene = source._aStdScene;
		_bStdScene = source._bStdScene;
		_lMeanScene = source._lMeanScene;
		_aMeanScene = source._aMeanScene;
		_bMeanScene = source._bMeanScene;
		_value = source._value;
	}
}
