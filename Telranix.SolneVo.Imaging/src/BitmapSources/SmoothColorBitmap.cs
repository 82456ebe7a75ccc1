/*
 * Smooths the low-frequency layer of a 4-channel float image while keeping its fine detail. The
 * source region plus a border is blurred with sigma1 to get a low pass, and the low pass is
 * subtracted in place to leave the detail. The low pass is then blurred again with sigma2, and the
 * detail is added back into the output buffer. GetLocalAdjustments reports the region under the
 * SmoothColor semantic when the mask is not an identity there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class SmoothColorBitmap : MaskedBitmapEx
{
	private float _sigma1;

	private float _sigma2;

	protected SmoothColorBitmap()
	{
	}

	public SmoothColorBitmap(BitmapSource source, double sigma1, double sigma2)
		: base(source)
	{
		_sigma1 = (float)sigma1;
		_sigma2 = (float)sigma2;
	}

	protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		// The border covers both blurs at three sigma each; sigma1 2 and sigma2 1 give ceil(9) = 9
		// pixels.
		int border = (int)System.Math.Ceiling((_sigma1 + _sigma2) * 3f);
		IppImage ippImage = new IppImage(Source, sourceRect, border);
		IppImage lowPass = new IppImage(ippImage.Width, ippImage.Height, ippImage.Format, ippImage.BorderInMem, true, "1");
		IppImage blurredLowPass = new IppImage(ippImage.Width, ippImage.Height, ippImage.Format, ippImage.BorderInMem, true, "1");
		// The working images hold the region at local coordinates, so the output rectangle starts
		// at (0,0). The blurs run over that rectangle inflated by the in-memory border.
		Int32Rect outputRect = Int32RectExtensions.OffsetTo(sourceRect, 0, 0);
		Int32Rect srcRectROI = Int32RectExtensions.Inflate(outputRect, ippImage.BorderInMem);
		IPP.GaussianBlurEst_32f_C4R((nint)ippImage, ippImage.Stride, (nint)lowPass, lowPass.Stride, srcRectROI, _sigma1);
		IPP.Sub_32f_C4IR((nint)lowPass, lowPass.Stride, (nint)ippImage, ippImage.Stride, srcRectROI);
		IPP.GaussianBlurEst_32f_C4R((nint)lowPass, lowPass.Stride, (nint)blurredLowPass, blurredLowPass.Stride, srcRectROI, _sigma2);
		IPP.Add_32f_C4R((nint)blurredLowPass, blurredLowPass.Stride, (nint)ippImage, ippImage.Stride, buffer, stride, outputRect);
		ippImage.Dispose();
		lowPass.Dispose();
		blurredLowPass.Dispose();
	}

	public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
	{
		List<LocalAdjustment> list = new List<LocalAdjustment>();
		if (base.MaskHelper != null)
		{
			MaskSemantic[] semantics = new MaskSemantic[1] { MaskSemantic.SmoothColor };
			foreach (MaskSemantic maskSemantic in semantics)
			{
				if (!base.MaskHelper.IsIdentity(sourceRect, maskSemantic))
				{
					list.Add(new LocalAdjustment
					{
						Region = sourceRect,
						Semantics = maskSemantic
					});
				}
			}
		}
		return list;
	}
}
