/*
 * Converts the padded region from sRGB to float L, a and b planes. It replaces each plane with its
 * IppImage.FastGlobalSmootherFilter result at full strength, with no blending, and converts back
 * into the caller's buffer. All three planes share one radius; L is smoothed with m_eps and both
 * colour planes with m_sigmaColor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class GFDenoisedBitmap : MaskedBitmapEx
	{
		private int m_radius;

		private float m_eps;

		private float m_sigmaColor;

		protected GFDenoisedBitmap()
		{
		}

		public GFDenoisedBitmap(BitmapSource source, int radius, double epsilon, double sigmaColor)
			: base(source)
		{
			m_radius = radius;
			m_eps = (float)epsilon;
			m_sigmaColor = (float)sigmaColor;
		}

		/// <summary>
		/// Padding is twice the radius: a radius of 8 gives 16.
		/// </summary>
		public override int DesiredBorder => m_radius * 2;

		protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
		{
			int desiredBorder = DesiredBorder;
			// The source is copied unchanged only with no denoise mask border and a zero epsilon;
			// a zero m_sigmaColor alone does not skip the filter.
			if (!TryGetMaskBorder(sourceRect, MaskSemantic.Denoise, desiredBorder, out var _, out var _) && m_eps.IsZero())
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				return;
			}
			// This keeps the request's size but moves it to the origin: (100, 50, 64, 64) becomes
			// (0, 0, 64, 64). It is the region handed to the final conversion.
			Int32Rect outputRect = sourceRect.OffsetTo(0, 0);
			IppImage ippImage = IppImage.Create(Source, sourceRect, desiredBorder, IppFormat.ippFormat_32f_C4, IppChannelOrder.Default);
			IppImage lPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IppImage aPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			IppImage bPlane = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_32f_C1, ippImage.BorderInMem, isRGB: true);
			// The conversion covers the border as well, so the smoother sees neighbours outside
			// the requested rectangle.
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
			ippImage.Dispose();
			// Each plane is replaced by the filter result and the original plane is disposed;
			// disposal at the end applies to the returned images.
			IppImage smoothedL = IppImage.FastGlobalSmootherFilter(lPlane, m_radius, m_eps);
			lPlane.Dispose();
			lPlane = smoothedL;
			// The colour planes are smoothed with m_sigmaColor, not m_eps.
			IppImage smoothedA = IppImage.FastGlobalSmootherFilter(aPlane, m_radius, m_sigmaColor);
			aPlane.Dispose();
			aPlane = smoothedA;
			IppImage smoothedB = IppImage.FastGlobalSmootherFilter(bPlane, m_radius, m_sigmaColor);
			bPlane.Dispose();
			bPlane = smoothedB;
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
			}, buffer, stride, outputRect);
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
