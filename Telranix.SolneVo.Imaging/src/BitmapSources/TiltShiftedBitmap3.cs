/*
 * Lens-blurs tiles that a blur mask covers. It works on squared pixel values raised to a bokeh
 * power, so bright points weigh more, and then undoes the power and the square on the output. The
 * mask and the border come from MaskedBitmapEx. Without a usable mask border the request falls
 * back to the base copy.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public class TiltShiftedBitmap3 : MaskedBitmapEx
{
	private float sigmaMax;

	private float bokehPower;

	private float bokehBrightness;

	/// <summary>
	/// Padding read around each tile; a sigma of 3.2 gives 5.
	/// </summary>
	public override int DesiredBorder => (int)Math.Ceiling(sigmaMax) + 1;

	protected TiltShiftedBitmap3()
	{
	}

	public TiltShiftedBitmap3(BitmapSource source, double sigma, double bokehBrightness)
		: base(source)
	{
		this.bokehBrightness = (float)bokehBrightness;
		sigmaMax = (float)sigma;
		// Brightness 0 gives power 1, which skips both Pow steps; 0.5 gives 2 and 1 gives 4.
		bokehPower = (float)Math.Pow(4.0, bokehBrightness.Clamp(0.0, 1.0));
	}

	protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		int desiredBorder = DesiredBorder;
		if (!TryGetMaskBorder(sourceRect, MaskSemantic.Blur, desiredBorder, out var image, out var flags))
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
			return;
		}
		IppImage ippImage = new IppImage(Source, sourceRect, desiredBorder);
		Int32Thickness borderInMem = ippImage.BorderInMem;
		Int32Rect rect = sourceRect.OffsetTo(0, 0);
		Int32Rect paddedRect = rect.Inflate(borderInMem);
		// With neither a mask image nor nonzero flags, the padded source is copied unblurred
		// below.
		if (image != null || flags != 0f)
		{
			IppImage blurred = new IppImage(ippImage.Width, ippImage.Height, ippImage.Format, ippImage.BorderInMem, isRGB: true, "1");
			IPP.Sqr_32f_C4IR((nint)ippImage, ippImage.Stride, ippImage.BoundsWithBorder);
			if (!bokehPower.IsOne())
			{
				ippImage.Pow(bokehPower, bokehPower, bokehPower, bokehPower);
			}
			// Without a mask image, a mask of all ones blurs the whole padded tile evenly.
			if (image != null)
			{
				IPP.LensBlur_32f_AC4MR(ippImage.Buffer, ippImage.Stride, (nint)blurred, blurred.Stride, (nint)image, image.Stride, paddedRect, desiredBorder);
			}
			else
			{
				using IppImage fullMask = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true, "1");
				fullMask.Set(1f, 1f, 1f, 1f);
				IPP.LensBlur_32f_AC4MR(ippImage.Buffer, ippImage.Stride, (nint)blurred, blurred.Stride, (nint)fullMask, fullMask.Stride, paddedRect, desiredBorder);
			}
			// The padded source is no longer needed once blurred holds the result.
			ippImage.Dispose();
			if (!bokehPower.IsOne())
			{
				float inversePower = 1f / bokehPower;
				blurred.Pow(inversePower, inversePower, inversePower, inversePower);
			}
			IPP.Copy_32f_C4R((nint)blurred, blurred.Stride, buffer, stride, rect);
			blurred.Dispose();
		}
		else
		{
			IPP.Copy_32f_C4R((nint)ippImage, ippImage.Stride, buffer, stride, rect);
			ippImage.Dispose();
			// Returning here keeps the final Sqrt from touching pixels that were never squared.
			return;
		}
		// Reverses the earlier Sqr on the blurred pixels now in the caller's buffer.
		IPP.Sqrt_32f_C4IR(buffer, stride, sourceRect.OffsetTo(0, 0));
	}

	public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
	{
		// Reports one Blur region covering the whole request when a mask helper exists and is not
		// identity there; otherwise the list is empty.
		List<LocalAdjustment> list = new List<LocalAdjustment>();
		if (MaskHelper != null && !MaskHelper.IsIdentity(sourceRect, MaskSemantic.Blur))
		{
			list.Add(new LocalAdjustment
			{
				Region = sourceRect,
				Semantics = MaskSemantic.Blur
			});
		}
		return list;
	}
}
