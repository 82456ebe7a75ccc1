/*
 * Wraps a source bitmap as a chained bitmap with no state of its own. Clone and CloneCurrentValue
 * cast the base results to this type, and CopyCore adds only a type check of the source.
 */
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class LabToRGBBitmap : ChainedBitmap
{
	protected LabToRGBBitmap()
	{
	}

	public LabToRGBBitmap(System.Windows.Media.Imaging.BitmapSource source)
		: base(source)
	{
	}

	public new LabToRGBBitmap Clone()
	{
		return (LabToRGBBitmap)base.Clone();
	}

	public new LabToRGBBitmap CloneCurrentValue()
	{
		return (LabToRGBBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		// The discarded cast throws InvalidCastException if the source is some other bitmap type,
		// since this class has no fields to copy.
		_ = (LabToRGBBitmap)sourceBitmap;
	}
}
