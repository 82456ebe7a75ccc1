using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	/// <summary>
	/// Lab smoothing with separate strength, radius and sigma for L and for the a/b planes.
	/// </summary>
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
		/// Border covers the larger radius so both passes see full context.
		/// </summary>
		public override int DesiredBorder => Math.Max(m_radius, m_radiusColor);

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int desiredBorder = DesiredBorder;
			// The tile is copied unchanged only when there is no mask and both strengths are zero.
			if (!TryGetMaskBorder(sourceRect, MaskSemantic.Denoise, desiredBorder, out IppImage _, out float _) && m_denoise.IsZero() && m_denoiseColor.IsZero())
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				return;
			}
			IppImage ippImage = IppImage.Create(Source, sourceRect, desiredBorder, IppFormat.ippFormat_32f_C4, IppChannelOrder.Default);
			IppImage ippImage2 = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IppImage ippImage3 = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IppImage ippImage4 = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IPP.SRGBToLab_32f_AC4P3R(ippImage, ippImage.Stride, new nint[]
			{
				ippImage2.Buffer,
				ippImage3.Buffer,
				ippImage4.Buffer
			}, new[]
			{
				ippImage2.Stride,
				ippImage3.Stride,
				ippImage4.Stride
			}, ippImage.BoundsWithBorder);
			ippImage.Dispose();
			// A strength of exactly 1 swaps in the smoothed plane; values in (0, 1) blend it with
			// the original through Lerp; zero or negative leave the plane as it is.
			if (m_denoise == 1f)
			{
				IppImage ippImage5 = IppImage.FastGlobalSmootherFilter(ippImage2, m_radius, m_sigma);
				ippImage2.Dispose();
				ippImage2 = ippImage5;
			}
			else if (m_denoise > 0f)
			{
				// Lerp with 0.25 moves each value a quarter of the way toward the smoothed value.
				IppImage ippImage5 = IppImage.FastGlobalSmootherFilter(ippImage2, m_radius, m_sigma);
				ippImage2.Lerp(ippImage5, m_denoise);
				ippImage5.Dispose();
			}
			// The a and b planes always share strength, radius and sigma so colour stays
			// consistent.
			if (m_denoiseColor == 1f)
			{
				IppImage ippImage5 = IppImage.FastGlobalSmootherFilter(ippImage3, m_radiusColor, m_sigmaColor);
				ippImage3.Dispose();
				ippImage3 = ippImage5;
				IppImage ippImage6 = IppImage.FastGlobalSmootherFilter(ippImage4, m_radiusColor, m_sigmaColor);
				ippImage4.Dispose();
				ippImage4 = ippImage6;
			}
			else if (m_denoiseColor > 0f)
			{
				IppImage ippImage5 = IppImage.FastGlobalSmootherFilter(ippImage3, m_radiusColor, m_sigmaColor);
				ippImage3.Lerp(ippImage5, m_denoiseColor);
				ippImage5.Dispose();
				IppImage ippImage6 = IppImage.FastGlobalSmootherFilter(ippImage4, m_radiusColor, m_sigmaColor);
				ippImage4.Lerp(ippImage6, m_denoiseColor);
				ippImage6.Dispose();
			}
			IPP.LabToSRGB_32f_P3AC4R(new nint[]
			{
				ippImage2.Buffer,
				ippImage3.Buffer,
				ippImage4.Buffer
			}, new[]
			{
				ippImage2.Stride,
				ippImage3.Stride,
				ippImage4.Stride
			}, buffer, stride, ippImage2.Bounds);
			ippImage2.Dispose();
			ippImage3.Dispose();
			ippImage4.Dispose();
		}

		public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
		{
			List<LocalAdjustment> list = new List<LocalAdjustment>();
			bool? flag = MaskHelper?.IsIdentity(sourceRect, MaskSemantic.Denoise);
			if (flag == false)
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
