/*
 * Applies CV.FastGlobalSmootherFilter to a padded copy of the requested region. It chooses the
 * pixel type, guide image and final copy routine from the bitmap's channel count and bytes per
 * channel. The constructor requires a positive radius, which also sets the padding, and sigma
 * reaches the filter multiplied by 255. CopyPixelsCore filters in place over the whole padded
 * area, then copies only the inner bounds into the caller's buffer. Every guide is 8-bit: for
 * 8-bit one- and three-channel data it is the image itself. In the other cases it is a separate
 * 8-bit image that is disposed right after filtering.
 */
using System.Windows.Media;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class DenoisedBitmapV10 : MaskedBitmapEx
	{
		private double m_dbSigma_s;

		private double m_dbSigma_r;

		protected DenoisedBitmapV10()
		{
		}

		public DenoisedBitmapV10(BitmapSource source, double radius, double sigma)
			: base(source)
		{
			// Zero and negative radii throw; sigma is stored without any check.
			if (radius <= 0.0)
			{
				throw new ArgumentOutOfRangeException("radius", "Radius must be greater than zero.");
			}
			m_dbSigma_s = radius;
			m_dbSigma_r = sigma;
		}

		/// <summary>
		/// A radius of 4.2 gives 5 pixels of padding on each side.
		/// </summary>
		public override int DesiredBorder => (int)Math.Ceiling(m_dbSigma_s);

		protected override void CopyPixelsCore(Int32Rect sourceRect, nint buffer, int bufferSize, int stride)
		{
			int desiredBorder = DesiredBorder;
			// With no denoise mask border and a zero sigma there is nothing to smooth, so the
			// source pixels are copied as they are.
			if (!TryGetMaskBorder(sourceRect, MaskSemantic.Denoise, desiredBorder, out var _, out var _) && m_dbSigma_r == 0.0)
			{
				base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
				return;
			}
			int channelCount = Format.ChannelCount();
			int bytesPerChannel = Format.BytesPerChannel();
			// ippImage is source and destination in every filter call below, so filtering
			// overwrites it in place; it is disposed at the end of the method.
			IppImage ippImage = IppImage.Create(Source, sourceRect, desiredBorder, IppFormat.IppFormat_Invalid, IppChannelOrder.Default, copyPixels: true);
			if (channelCount == 1)
			{
				switch (bytesPerChannel)
				{
				case 1:
					// 8-bit grey data guides itself. Sigma is multiplied by 255 to match 8-bit
					// guide values, so 0.1 becomes 25.5.
					CV.FastGlobalSmootherFilter(ippImage, ippImage.Stride, CV.CV_8UC1, ippImage, ippImage.Stride, CV.CV_8UC1, ippImage, ippImage.Stride, CV.CV_8UC1, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					IPP.Copy_8u_C1R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					break;
				case 2:
				{
					// 16-bit data gets an 8-bit grey guide created from ippImage with the same
					// border in memory; it is needed only for the filter call.
					IppImage guide = IppImage.Create(ippImage, default(Int32Rect), ippImage.BorderInMem, IppFormat.ippFormat_8u_C1, IppChannelOrder.Default);
					CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC1, ippImage, ippImage.Stride, CV.CV_16UC1, ippImage, ippImage.Stride, CV.CV_16UC1, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					guide.Dispose();
					IPP.Copy_16u_C1R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					break;
				}
				// Every byte size other than 1 and 2 is handled as 32-bit float.
				default:
				{
					IppImage guide = IppImage.Create(ippImage, default(Int32Rect), ippImage.BorderInMem, IppFormat.ippFormat_8u_C1, IppChannelOrder.Default);
					CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC1, ippImage, ippImage.Stride, CV.CV_32FC1, ippImage, ippImage.Stride, CV.CV_32FC1, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					guide.Dispose();
					IPP.Copy_32f_C1R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					break;
				}
				}
			}
			else if (channelCount == 3)
			{
				switch (bytesPerChannel)
				{
				case 1:
					CV.FastGlobalSmootherFilter(ippImage, ippImage.Stride, CV.CV_8UC3, ippImage, ippImage.Stride, CV.CV_8UC3, ippImage, ippImage.Stride, CV.CV_8UC3, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					IPP.Copy_8u_C3R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					break;
				case 2:
				{
					IppImage guide = IppImage.Create(ippImage, default(Int32Rect), ippImage.BorderInMem, IppFormat.ippFormat_8u_C3, IppChannelOrder.Default);
					CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC3, ippImage, ippImage.Stride, CV.CV_16UC3, ippImage, ippImage.Stride, CV.CV_16UC3, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					guide.Dispose();
					IPP.Copy_16u_C3R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					break;
				}
				default:
				{
					// Float RGB gets an empty 8-bit guide that Scale_32f8u_C3R fills over the
					// padded bounds, rather than a guide from IppImage.Create as in the other
					// branches.
					IppImage guide = new IppImage(ippImage.Width, ippImage.Height, IppFormat.ippFormat_8u_C3, ippImage.BorderInMem, isRGB: true);
					IPP.Scale_32f8u_C3R(ippImage, ippImage.Stride, guide, guide.Stride, ippImage.BoundsWithBorder);
					CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC3, ippImage, ippImage.Stride, CV.CV_32FC3, ippImage, ippImage.Stride, CV.CV_32FC3, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					guide.Dispose();
					IPP.Copy_32f_C3R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					break;
				}
				}
			}
			else if (channelCount == 4)
			{
				// This decides below whether all four channels are copied out or only the first
				// three.
				bool hasAlpha = Format.HasAlpha();
				switch (bytesPerChannel)
				{
				case 1:
				{
					// Four-channel data is always guided by a three-channel 8-bit image, so the
					// fourth channel does not steer the smoothing.
					IppImage guide = IppImage.Create(ippImage, default(Int32Rect), ippImage.BorderInMem, IppFormat.ippFormat_8u_C3, IppChannelOrder.Default);
					CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC3, ippImage, ippImage.Stride, CV.CV_8UC4, ippImage, ippImage.Stride, CV.CV_8UC4, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					guide.Dispose();
					if (hasAlpha)
					{
						IPP.Copy_8u_C4R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					}
					else
					{
						// AC4 copies only the first three channels, so the fourth channel of the
						// destination buffer keeps whatever it held.
						IPP.Copy_8u_AC4R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					}
					break;
				}
				case 2:
				{
					IppImage guide = IppImage.Create(ippImage, default(Int32Rect), ippImage.BorderInMem, IppFormat.ippFormat_8u_C3, IppChannelOrder.Default);
					CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC3, ippImage, ippImage.Stride, CV.CV_16UC4, ippImage, ippImage.Stride, CV.CV_16UC4, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					guide.Dispose();
					if (hasAlpha)
					{
						IPP.Copy_16u_C4R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					}
					else
					{
						IPP.Copy_16u_AC4R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					}
					break;
				}
				default:
				{
					IppImage guide = IppImage.Create(ippImage, default(Int32Rect), ippImage.BorderInMem, IppFormat.ippFormat_8u_C3, IppChannelOrder.Default);
					CV.FastGlobalSmootherFilter(guide, guide.Stride, CV.CV_8UC3, ippImage, ippImage.Stride, CV.CV_32FC4, ippImage, ippImage.Stride, CV.CV_32FC4, ippImage.BoundsWithBorder, m_dbSigma_s, m_dbSigma_r * 255.0);
					guide.Dispose();
					if (hasAlpha)
					{
						IPP.Copy_32f_C4R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					}
					else
					{
						IPP.Copy_32f_AC4R(ippImage, ippImage.Stride, buffer, stride, ippImage.Bounds);
					}
					break;
				}
				}
			}
			// Every branch reaches this line. For channel counts other than 1, 3 and 4, no pixels
			// are written to buffer.
			ippImage.Dispose();
		}

		public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
		{
			List<LocalAdjustment> list = new List<LocalAdjustment>();
			// Only an explicit false from the mask helper adds an entry; null from a missing
			// helper and true both return an empty list.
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
