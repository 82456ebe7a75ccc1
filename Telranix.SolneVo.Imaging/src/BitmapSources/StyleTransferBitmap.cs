/*
 * Prepares a histogram-matching lookup that maps each luminance level of the source to a level of
 * a model bitmap. The constructor reads both L histograms and builds cumulative counts along with
 * the lowest and highest used levels. It then walks the source levels to fill a 257-entry table of
 * model levels scaled to 0..1.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class StyleTransferBitmap : ChainedBitmap
{
	private BitmapSource _model;

	private int[] _histoSrc;

	private int[] _histoModel;

	private int[] _cumuSrc;

	private int[] _cumuModel;

	private float[] _lutSrcModel;

	private int _srcMin;

	private int _srcMax;

	private int _modelMin;

	private int _modelMax;

	protected StyleTransferBitmap()
	{
	}

	public StyleTransferBitmap(BitmapSource source, BitmapSource model)
		: base(source)
	{
		_model = model;
		_histoSrc = BitmapSourceExtensions.GetHistogram(source).L;
		_histoModel = BitmapSourceExtensions.GetHistogram(model).L;
		_cumuSrc = new int[256];
		_cumuModel = new int[256];
		_lutSrcModel = new float[257];
		_srcMin = -1;
		_srcMax = 0;
		_modelMin = -1;
		_modelMax = 0;
		for (int i = 0; i < 256; i++)
		{
			// Min stays -1 until the first nonzero bin, and max keeps the last nonzero bin, so an
			// empty histogram leaves -1 and 0.
			if (_srcMin == -1 && _histoSrc[i] != 0)
			{
				_srcMin = i;
			}
			if (_modelMin == -1 && _histoModel[i] != 0)
			{
				_modelMin = i;
			}
			if (_histoSrc[i] != 0)
			{
				_srcMax = i;
			}
			if (_histoModel[i] != 0)
			{
				_modelMax = i;
			}
			if (i == 0)
			{
				_cumuSrc[0] = _histoSrc[0];
				_cumuModel[0] = _histoModel[0];
			}
			else
			{
				_cumuSrc[i] = _cumuSrc[i - 1] + _histoSrc[i];
				_cumuModel[i] = _cumuModel[i - 1] + _histoModel[i];
			}
		}
		int srcPixelCount = source.PixelWidth * source.PixelHeight;
		int modelPixelCount = model.PixelWidth * model.PixelHeight;
		int searchStart = 0;
		// For each source level, the model search starts where the previous one stopped, so the
		// table never decreases. Example: if 40% of source pixels are at or below level 100 and
		// the model first reaches 40% at level 130, entry 100 becomes 130/255, about 0.51.
		for (int j = 0; j < 256; j++)
		{
			float srcShare = _cumuSrc[j] / (float)srcPixelCount;
			for (int k = searchStart; k < 256; k++)
			{
				float modelShare = _cumuModel[k] / (float)modelPixelCount;
				if (modelShare > srcShare || System.FloatExtensions.IsClose(modelShare, srcShare))
				{
					_lutSrcModel[j] = (float)k / 255f;
					searchStart = k;
					break;
				}
			}
		}
		// Index 256 repeats index 255, so the table has a valid entry one past the top level.
		_lutSrcModel[256] = _lutSrcModel[255];
	}

	public new StyleTransferBitmap Clone()
	{
		return (StyleTransferBitmap)base.Clone();
	}

	public new StyleTransferBitmap CloneCurrentValue()
	{
		return (StyleTransferBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		StyleTransferBitmap styleTransferBitmap = (StyleTransferBitmap)sourceBitmap;
		_model = styleTransferBitmap._model;
	}
}
