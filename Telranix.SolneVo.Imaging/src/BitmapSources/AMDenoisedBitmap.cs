/*
 * Smooths a region of the source with CV.AMFilter, using a spatial and a range parameter that the
 * constructor checks once and then keeps in fields. CopyPixelsCore reads a padded copy of the
 * requested rectangle and filters the whole padded area into a second image of the same size. It
 * then copies only the unpadded bounds into the caller's buffer. GetLocalAdjustments reports the
 * rectangle as a denoise adjustment when a mask exists and is not an identity there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class AMDenoisedBitmap : MaskedBitmapEx
	{
		private double m_dbSigma_s;

		private double m_dbSigma_r;

		private bool adjust_outliers;

		protected AMDenoisedBitmap()
		{
		}

		public AMDenoisedBitmap(BitmapSource source, double sigma_s = 16, double sigma_r = 0.2, bool adjust_outliers = false)
			: base(source)
		{
			// A sigma_s below 1 is rejected, while exactly 1.0 is accepted.
			if (sigma_s < 1.0)
			{
				throw new ArgumentOutOfRangeException("sigma_s", "sigma_s must be greater than one.");
			}
			// Only values in (0, 1] pass: 0 and 1.5 throw, and 1.0 is kept.
			if (sigma_r <= 0.0 || sigma_r > 1.0)
			{
				throw new ArgumentOutOfRangeException("sigma_r", "sigma_r must be greater than zero and less or equal to one.");
			}
			m_dbSigma_s = sigma_s;
			m_dbSigma_r = sigma_r;
			this.adjust_outliers = adjust_outliers;
		}

		public override int DesiredBorder
		{
			get
			{
				// Padding follows the spatial sigma, rounded up: 16 gives 16 and 2.5 gives 3.
				return (int)Math.Ceiling(m_dbSigma_s);
			}
		}

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int border = DesiredBorder;
			// The source is copied unchanged only when there is no denoise mask border and the
			// range sigma is zero.
			if (!TryGetMaskBorder(sourceRect, MaskSemantic.Denoise, border, out IppImage maskBorder, out float feather) && m_dbSigma_r == 0.0)
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				return;
			}
			using (IppImage ippImage = IppImage.Create(Source, sourceRect, border, IppFormat.IppFormat_Invalid, IppChannelOrder.Default, copyPixels: true))
			{
				using (IppImage filteredImage = new IppImage(ippImage.Width, ippImage.Height, ippImage.Format, ippImage.BorderInMem, isRGB: true))
				{
					// The filter reads and writes over BoundsWithBorder so that pixels near the
					// rectangle's edge see real neighbours; the border is then dropped by copying
					// only Bounds.
					CV.AMFilter(IntPtr.Zero, 0, CV.CV_32FC4, ippImage, ippImage.Stride, CV.CV_32FC4, filteredImage, filteredImage.Stride, CV.CV_32FC4, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r, adjust_outliers);
					IPP.Copy_32f_C4R(filteredImage, filteredImage.Stride, buffer, stride, filteredImage.Bounds);
				}
			}
		}

		public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
		{
			List<LocalAdjustment> list = new List<LocalAdjustment>();
			// A null MaskHelper yields null, which is not false, so the returned list is then
			// empty.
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
