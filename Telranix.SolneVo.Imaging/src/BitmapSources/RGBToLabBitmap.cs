using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class RGBToLabBitmap : ChainedBitmap
{
	protected RGBToLabBitmap()
	{
	}

	public RGBToLabBitmap(System.Windows.Media.Imaging.BitmapSource source)
		: base(source)
	{
	}

	public new RGBToLabBitmap Clone()
	{
		return (RGBToLabBitmap)base.Clone();
	}

	public new RGBToLabBitmap CloneCurrentValue()
	{
		return (RGBToLabBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		// The discarded cast throws InvalidCastException for any other bitmap type, since this
		// class has no fields of its own to copy.
		_ = (RGBToLabBitmap)sourceBitmap;
	}
}
