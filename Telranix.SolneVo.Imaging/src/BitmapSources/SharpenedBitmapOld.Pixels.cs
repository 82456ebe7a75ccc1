/*
 * Sharpens a requested rectangle in managed code. Each copy routine reads the rectangle, grown by
 * DesiredBorder, from Source as packed floats. Sharpen blurs it with _kernel and applies the
 * unsharp mask, and the routine then writes the packed result into the caller's buffer at its
 * stride. The 16-bit route scales channels to 0..1 and back; the float route copies values
 * unchanged.
 */
using System;
using System.Windows;

namespace Telranix.SolneVo.Imaging.BitmapSources;

public partial class SharpenedBitmapOld
{
	/// <summary>
	/// 128-bit float formats without the SSE routine.
	/// </summary>
	private unsafe void CopyPixels128Float(Int32Rect sourceRect, nint buffer, int stride)
	{
		// The border gives the blur real neighbours around sourceRect; at the image edge Grow cuts
		// it short and Convolve repeats the edge pixels instead.
		Int32Rect region = SeparableConvolution.Grow(sourceRect, DesiredBorder, PixelWidth, PixelHeight);
		float[] data = new float[region.Width * region.Height * 4];
		// The stride is region.Width * 16: four floats of four bytes per pixel.
		Source.CopyPixels(region, data, region.Width * 16, 0);
		float[] result = Sharpen(sourceRect, region, data);
		for (int y = 0; y < sourceRect.Height; y++)
		{
			float* row = (float*)(buffer + y * stride);
			for (int i = 0; i < sourceRect.Width * 4; i++)
			{
				row[i] = result[y * sourceRect.Width * 4 + i];
			}
		}
	}

	/// <summary>
	/// 64-bit formats (four 16-bit channels).
	/// </summary>
	private unsafe void CopyPixels64Ushort(Int32Rect sourceRect, nint buffer, int stride)
	{
		Int32Rect region = SeparableConvolution.Grow(sourceRect, DesiredBorder, PixelWidth, PixelHeight);
		ushort[] pixels = new ushort[region.Width * region.Height * 4];
		Source.CopyPixels(region, pixels, region.Width * 8, 0);
		float[] data = new float[pixels.Length];
		for (int i = 0; i < pixels.Length; i++)
		{
			// Maps 0..65535 onto 0..1, the range that the clamp at write-back assumes.
			data[i] = pixels[i] / 65535f;
		}
		float[] result = Sharpen(sourceRect, region, data);
		for (int y = 0; y < sourceRect.Height; y++)
		{
			ushort* row = (ushort*)(buffer + y * stride);
			for (int i = 0; i < sourceRect.Width * 4; i++)
			{
				// Sharpening can overshoot, so values are clamped first; the +0.5 rounds, e.g. 0.5
				// gives 32767.5 + 0.5 = 32768.
				row[i] = (ushort)(Math.Clamp(result[y * sourceRect.Width * 4 + i], 0f, 1f) * 65535f + 0.5f);
			}
		}
	}

	/// <summary>
	/// Unsharp mask of sourceRect: a colour (or, with luminosityOnly, the luminance) moves away
	/// from its blur by amount times the difference, where the difference exceeds the mask
	/// threshold. The sharpness mask adds its value to amount per pixel; alpha is kept.
	/// </summary>
	private unsafe float[] Sharpen(Int32Rect sourceRect, Int32Rect region, float[] data)
	{
		float[] blurred = SeparableConvolution.Convolve(data, region, sourceRect, 4, _kernel);
		float[] result = new float[blurred.Length];
		nint maskBuffer = IntPtr.Zero;
		int maskStride = 0;
		base.MaskHelper?.GetMaskRoi(sourceRect, MaskSemantic.Sharpness, out maskBuffer, out maskStride);

		for (int y = 0; y < sourceRect.Height; y++)
		{
			float* maskRow = maskBuffer != IntPtr.Zero ? (float*)(maskBuffer + y * maskStride) : null;
			// Start of row y of sourceRect within region's packed pixels; e.g. region at (2, 3)
			// with width 20 and sourceRect at (10, 5) put row 0 at (5 - 3) * 20 + (10 - 2) = 48.
			int sourceRow = (sourceRect.Y - region.Y + y) * region.Width + (sourceRect.X - region.X);
			for (int x = 0; x < sourceRect.Width; x++)
			{
				int s = (sourceRow + x) * 4;
				int d = (y * sourceRect.Width + x) * 4;
				float amount = _amount + (maskRow != null ? maskRow[x] : 0f);
				if (_luminosityOnly)
				{
					float luminance = 0.2126f * data[s] + 0.7152f * data[s + 1] + 0.0722f * data[s + 2];
					float blurredLuminance = 0.2126f * blurred[d] + 0.7152f * blurred[d + 1] + 0.0722f * blurred[d + 2];
					float difference = luminance - blurredLuminance;
					// Differences at or below _mask leave the pixel unchanged; one luminance delta
					// is added to all three colour channels alike.
					float delta = Math.Abs(difference) > _mask ? amount * difference : 0f;
					for (int c = 0; c < 3; c++)
					{
						result[d + c] = data[s + c] + delta;
					}
				}
				else
				{
					for (int c = 0; c < 3; c++)
					{
						float difference = data[s + c] - blurred[d + c];
						result[d + c] = Math.Abs(difference) > _mask ? data[s + c] + amount * difference : data[s + c];
					}
				}
				result[d + 3] = data[s + 3];
			}
		}
		return result;
	}
}
