/*
 * Runs colour non-local means denoising on an 8-bit RGB copy of the requested region, then widens
 * the result to float in the caller's buffer. The padding lets search and template windows centred
 * on edge pixels stay inside the copy. Unlike the other denoised bitmaps here, CopyPixelsCore has
 * no early copy of the source, so it filters on every call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class NlMeansDenoisedBitmap : MaskedBitmapEx
	{
		private float m_hLuminance;

		private float m_hColor;

		private int m_templateWindowSize;

		private int m_searchWindowSize;

		protected NlMeansDenoisedBitmap()
		{
		}

		public NlMeansDenoisedBitmap(BitmapSource source, double hLuminance = 3.0, double hColor = 3.0, int templateWindowSize = 7, int searchWindowSize = 21)
			: base(source)
		{
			// Filter strengths for lightness and colour, stored as float.
			m_hLuminance = (float)hLuminance;
			m_hColor = (float)hColor;
			m_templateWindowSize = templateWindowSize;
			m_searchWindowSize = searchWindowSize;
		}

		/// <summary>
		/// Border is half of each window, integer division, e.g. 7 and 21 give 3 + 10 = 13.
		/// </summary>
		public override int DesiredBorder => m_templateWindowSize / 2 + m_searchWindowSize / 2;

		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			int desiredBorder = DesiredBorder;
			using IppImage ippImage = IppImage.Create(Source, sourceRect, desiredBorder, IppFormat.ippFormat_8u_C3, IppChannelOrder.Default);
			using IppImage denoised = new IppImage(ippImage.Width, ippImage.Height, ippImage.Format, ippImage.BorderInMem, isRGB: true);
			// The filter reads the whole padded area of ippImage and writes into the separate
			// denoised image.
			CV.FastNlMeansDenoisingColored_8u_C3R(ippImage, ippImage.Stride, denoised, denoised.Stride, ippImage.BoundsWithBorder, m_hLuminance, m_hColor, m_templateWindowSize, m_searchWindowSize);
			// Only the unpadded bounds are copied, converting 8-bit values to 32-bit float into
			// the first three channels of each four-channel destination pixel.
			IPP.Scale_8u32f_C3AC4R(denoised, denoised.Stride, buffer, stride, denoised.Bounds);
		}

		public override List<LocalAdjustment> GetLocalAdjustments(Int32Rect sourceRect)
		{
			List<LocalAdjustment> list = new List<LocalAdjustment>();
			// A missing MaskHelper or an identity mask leaves the list empty.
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
