/*
 * Sharpens a masked bitmap with a Gaussian kernel whose size follows sigma. The constructor stores
 * the settings and builds the kernel once through RefreshCache. DesiredBorder is derived from that
 * kernel, and CopyPixelsCore picks a route by pixel depth and code path, passing a sharpness mask
 * region to the SSE routine when a mask exists. GetLocalAdjustments reports the requested
 * rectangle as a sharpness adjustment only when the mask is not an identity there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging.Helpers;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class SharpenedBitmapOld : MaskedBitmapEx
{
	private float _amount;

	private float _sigma;

	private float _mask;

	private float[] _kernel;

	private bool _morePrecise;

	private bool _luminosityOnly;

	private CodePath _codePath;

	protected SharpenedBitmapOld()
	{
		_codePath = CodePath.SSE;
	}

	public SharpenedBitmapOld(BitmapSource source, float sigma, float amount, float mask, bool morePrecise, bool luminosityOnly)
		: base(source)
	{
		_codePath = CodePath.SSE;
		_morePrecise = morePrecise;
		_luminosityOnly = luminosityOnly;
		_sigma = sigma;
		_amount = amount;
		_mask = mask;
		RefreshCache();
	}

	private void RefreshCache()
	{
		// The kernel is built only while it is null, so a later change to sigma does not rebuild
		// it. The precise kernel uses radius ceil(3 * sigma), which is 0 for sigma 0 and gives a
		// single tap; the other kernel keeps the radius at least 1. Example: sigma 1.2 gives
		// radius 4 and 9 taps.
		if (_kernel == null)
		{
			if (_morePrecise)
			{
				Gaussian gaussian = new Gaussian(_sigma);
				int ratio = (int)System.Math.Ceiling(_sigma * 3.0);
				_kernel = gaussian.KernelFloatPrecise(1 + ratio * 2);
				return;
			}
			Gaussian gaussian2 = new Gaussian(_sigma);
			int radius = (int)System.DoubleExtensions.Max(System.Math.Ceiling(_sigma * 3.0), 1.0);
			_kernel = gaussian2.KernelFloat(1 + radius * 2, true);
		}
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

	public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
	{
		List<LocalAdjustment> list = new List<LocalAdjustment>();
		if (base.MaskHelper != null && !base.MaskHelper.IsIdentity(sourceRect, MaskSemantic.Sharpness))
		{
			list.Add(new LocalAdjustment
			{
				Region = sourceRect,
				Semantics = MaskSemantic.Sharpness
			});
		}
		return list;
	}

	/// <summary>
	/// This is half the kernel length, not counting its centre tap: 9 taps give a border of 4.
	/// </summary>
	public override int DesiredBorder => (_kernel.Length - 1) / 2;

	protected override unsafe void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
	{
		// Zero sigma falls through to the base copy.
		if (System.FloatExtensions.IsZero(_sigma))
		{
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
			return;
		}
		if (base.Format.BitsPerPixel == 128)
		{
			if (CodePath == CodePath.SSE)
			{
				// One pixel more than the kernel half-width is loaded around the region. The mask
				// region is fetched for the same inflated rectangle, so it lines up with the
				// bordered source buffer.
				int border = (_kernel.Length - 1) / 2 + 1;
				MemoryBitmap memoryBitmap = new MemoryBitmap(Source, sourceRect, 64, new Int32Size(4, 1), new Int32Size(border, border));
				Int32Rect inflated = Int32RectExtensions.Inflate(sourceRect, border);
				Int32RectExtensions.IntersectDetail(inflated, new Int32Rect(0, 0, PixelWidth, PixelHeight), out var x, out var y, out var right, out var bottom);
				XMThickness overBorder = new XMThickness(border - x, border - y, border - right, border - bottom);
				AdjustParameter parameter = default(AdjustParameter);
				if (base.MaskHelper != null)
				{
					base.MaskHelper.GetMaskRoi(inflated, MaskSemantic.Sharpness, out parameter.MaskBuffer, out parameter.MaskStride);
				}
				parameter.BaseValue = _amount;
				fixed (float* pKernel = _kernel)
				{
					Int32Size roiSize = new Int32Size(sourceRect.Width, sourceRect.Height);
					SSE.ImageAdjustSharpness_Rgba128F_SSE2((nint)memoryBitmap.Buffer, memoryBitmap.Stride, buffer, stride, ref roiSize, ref overBorder, ref parameter, _sigma, _mask, _morePrecise, _luminosityOnly);
				}
				// The temporary bordered copy is released once the SSE routine has written the
				// output.
				memoryBitmap.Dispose();
			}
			else
			{
				CopyPixels128Float(sourceRect, buffer, stride);
			}
		}
		else if (base.Format.BitsPerPixel == 32)
		{
			// 32-bit pixels are passed through without sharpening.
			base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
		}
		else if (base.Format.BitsPerPixel == 64)
		{
			CopyPixels64Ushort(sourceRect, buffer, stride);
		}
	}

	public new SharpenedBitmapOld Clone()
	{
		return (SharpenedBitmapOld)base.Clone();
	}

	public new SharpenedBitmapOld CloneCurrentValue()
	{
		return (SharpenedBitmapOld)base.CloneCurrentValue();
	}

	protected override void CopyCore(CustomBitmap sourceBitmap, bool useCurrentValue, bool willBeFrozen)
	{
		base.CopyCore(sourceBitmap, useCurrentValue, willBeFrozen);
		SharpenedBitmapOld sharpenedBitmapOld = (SharpenedBitmapOld)sourceBitmap;
		_sigma = sharpenedBitmapOld._sigma;
		_amount = sharpenedBitmapOld._amount;
		_mask = sharpenedBitmapOld._mask;
		_morePrecise = sharpenedBitmapOld._morePrecise;
		_luminosityOnly = sharpenedBitmapOld._luminosityOnly;
		RefreshCache();
	}
}
