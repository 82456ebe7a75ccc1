/*
 * Produces denoised pixels on demand. The requested rectangle plus a 50-pixel margin is read from
 * the source as 8-bit RGB and split into Y, U and V planes. Only the Y plane is filtered with BM3D
 * at the stored strength, then the planes are recombined and written to the caller's buffer in
 * this bitmap's format. Clone and CopyCore carry the strength across, so copies filter alike.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class BM3DDenoisedBitmap : ChainedBitmap
{
	private float _filterStrength;

	public override int DesiredBorder => 50;

	protected BM3DDenoisedBitmap()
	{
	}

	public BM3DDenoisedBitmap(BitmapSource source, double h)
		: base(source)
	{
		_filterStrength = (float)h;
	}

	protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		// The margin gives the filter neighbouring pixels beyond the requested edges; only the
		// inner bounds are written out at the end.
		int desiredBorder = DesiredBorder;
		IppImage ippImage = IppImage.Create(Source, sourceRect, desiredBorder, IppFormat.ippFormat_8u_C3, IppChannelOrder.RGB);
		IppImage yPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_8u_C1, ippImage.BorderInMem, isRGB: true, "1");
		IppImage uPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_8u_C1, ippImage.BorderInMem, isRGB: true, "1");
		IppImage vPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_8u_C1, ippImage.BorderInMem, isRGB: true, "1");
		// The split covers the bounds with border, so the margin pixels also reach the filter.
		IPP.RGBToYUV_8u_C3P3R(ippImage, ippImage.Stride, new nint[3] { yPlane, uPlane, vPlane }, yPlane.Stride, ippImage.BoundsWithBorder);
		IppImage denoisedY = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_8u_C1, ippImage.BorderInMem, isRGB: true, "1");
		// Only luma is filtered; U and V pass through unchanged into the recombination.
		CV.BM3D(yPlane, yPlane.Stride, denoisedY, denoisedY.Stride, CV.CV_8UC1, yPlane.BoundsWithBorder, _filterStrength);
		yPlane.Dispose();
		IPP.YUVToRGB_8u_P3C3R(new nint[3] { denoisedY, uPlane, vPlane }, denoisedY.Stride, ippImage, ippImage.Stride, yPlane.Bounds);
		denoisedY.Dispose();
		uPlane.Dispose();
		vPlane.Dispose();
		ippImage.ConvertPixels(ippImage.Bounds, buffer, bufferSize, stride, IPP.GetIppFormat(Format), Format.IsRGB());
		ippImage.Dispose();
	}

	public new BM3DDenoisedBitmap Clone()
	{
		return (BM3DDenoisedBitmap)base.Clone();
	}

	public new BM3DDenoisedBitmap CloneCurrentValue()
	{
		return (BM3DDenoisedBitmap)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		BM3DDenoisedBitmap denoisedBitmap = (BM3DDenoisedBitmap)sourceBitmap;
		// Without this the copy would filter with a strength of 0 rather than the source's value.
		_filterStrength = denoisedBitmap._filterStrength;
	}
}
