/*
 * Denoises in Lab space. The padded region is converted from sRGB into separate float L, a and b
 * planes. Each plane is smoothed with IppImage.FastGlobalSmootherFilter and combined with its
 * original according to a strength, and the planes are converted back to sRGB straight into the
 * caller's buffer. Lightness uses m_radius, m_sigma and m_denoise, while both colour planes share
 * m_radiusColor, m_sigmaColor and m_denoiseColor. Each image is disposed as soon as it is no
 * longer needed, so at the end only the three final planes remain to free.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class FGSDenoisedBitmap : MaskedBitmapEx
	{
		private float m_denoise;

		private float m_denoiseColor;

		private int m_radius;

		private int m_radiusColor;

		private float m_sigma;

		private float m_sigmaColor;

		protected FGSDenoisedBitmap()
		{
		}

		public FGSDenoisedBitmap(BitmapSource source, double denoise, double denoiseColor, int radius = 16, double sigma = 0.05, int radiusColor = 16, double sigmaColor = 0.05)
			: base(source)
		{
			m_denoise = (float)denoise;
			m_denoiseColor = (float)denoiseColor;
			m_radius = radius;
			m_radiusColor = radiusColor;
			m_sigma = (float)sigma;
			m_sigmaColor = (float)sigmaColor;
		}

		/// <summary>
		/// Padding fits the larger radius: 16 and 24 give 24.
		/// </summary>
		public override int DesiredBorder => Math.Max(m_radius, m_radiusColor);

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int desiredBorder = DesiredBorder;
			// The source is copied unchanged only when there is no denoise mask border and both
			// strengths are zero.
			if (!TryGetMaskBorder(sourceRect, MaskSemantic.Denoise, desiredBorder, out IppImage _, out float _) && m_denoise.IsZero() && m_denoiseColor.IsZero())
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				return;
			}
			// The region is always read as 32-bit float RGBA, whatever the source format, because
			// the Lab conversion below expects that layout.
			IppImage ippImage = IppImage.Create(Source, sourceRect, desiredBorder, IppFormat.ippFormat_32f_C4, IppChannelOrder.Default);
			IppImage lPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IppImage aPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IppImage bPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IPP.SRGBToLab_32f_AC4P3R(ippImage, ippImage.Stride, new nint[]
			{
				lPlane.Buffer,
				aPlane.Buffer,
				bPlane.Buffer
			}, new[]
			{
				lPlane.Stride,
				aPlane.Stride,
				bPlane.Stride
			}, ippImage.BoundsWithBorder);
			// The planes now hold all data including the border, so the RGBA copy can be released.
			ippImage.Dispose();
			// Exactly 1 swaps in the smoothed plane, and any other positive value, including
			// values above 1, goes through Lerp with that weight. Zero or negative values leave L
			// as it is.
			if (m_denoise == 1f)
			{
				IppImage smoothedL = IppImage.FastGlobalSmootherFilter(lPlane, m_radius, m_sigma);
				lPlane.Dispose();
				lPlane = smoothedL;
			}
			else if (m_denoise > 0f)
			{
				IppImage smoothedL = IppImage.FastGlobalSmootherFilter(lPlane, m_radius, m_sigma);
				lPlane.Lerp(smoothedL, m_denoise);
				smoothedL.Dispose();
			}
			// The same rule applies to colour, with one shared strength for both a and b.
			if (m_denoiseColor == 1f)
			{
				IppImage smoothedA = IppImage.FastGlobalSmootherFilter(aPlane, m_radiusColor, m_sigmaColor);
				aPlane.Dispose();
				aPlane = smoothedA;
				IppImage smoothedB = IppImage.FastGlobalSmootherFilter(bPlane, m_radiusColor, m_sigmaColor);
				bPlane.Dispose();
				bPlane = smoothedB;
			}
			else if (m_denoiseColor > 0f)
			{
				IppImage smoothedA = IppImage.FastGlobalSmootherFilter(aPlane, m_radiusColor, m_sigmaColor);
				aPlane.Lerp(smoothedA, m_denoiseColor);
				smoothedA.Dispose();
				IppImage smoothedB = IppImage.FastGlobalSmootherFilter(bPlane, m_radiusColor, m_sigmaColor);
				bPlane.Lerp(smoothedB, m_denoiseColor);
				smoothedB.Dispose();
			}
			// The conversion covers lPlane.Bounds, the unpadded area, so the border is dropped;
			// the AC4 layout leaves each pixel's fourth channel in buffer unwritten.
			IPP.LabToSRGB_32f_P3AC4R(new nint[]
			{
				lPlane.Buffer,
				aPlane.Buffer,
				bPlane.Buffer
			}, new[]
			{
				lPlane.Stride,
				aPlane.Stride,
				bPlane.Stride
			}, buffer, stride, lPlane.Bounds);
			lPlane.Dispose();
			aPlane.Dispose();
			bPlane.Dispose();
		}

		public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
		{
			List<LocalAdjustment> list = new List<LocalAdjustment>();
			bool? isIdentity = MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Denoise);
			if (isIdentity == false)
			{
				list.Add(new LocalAdjustment
				{
					Region = sourceRect,
					Semantics = MaskSemantic.Denoise
				});
			}
			return list;
		}
	}
}
