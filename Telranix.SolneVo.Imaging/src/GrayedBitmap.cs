/*
 * Presents a source bitmap as a single-channel gray image whose depth follows the source: one, two
 * or four bytes per channel give Gray8, Gray16 or Gray32Float. The constructor stores the channel
 * weights in the source's channel order. CopyPixelsCore passes single-channel sources straight
 * through. Otherwise it runs an IPP conversion chosen by channel count, byte depth and whether the
 * weights are the standard set.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging
{
	// Represents grayscaling and tints Bitmap
	
	public class GrayedBitmap : ChainedBitmap
	{
		// Format
		public override PixelFormat Format => this.grayFormat;
		
		// Interface
		
		protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer,
			int bufferSize, int stride)
		{
			int channelCount = this.Source.Format.ChannelCount();

			// Already one channel, so the source pixels are copied unchanged.
			if (channelCount == 1) {
				this.Source.CopyPixels(sourceRect, buffer, bufferSize, stride);
				return;
			}
			
			IppImage image = IppImage.Create(this.Source, sourceRect);
			int bytesPerChannel = this.Source.Format.BytesPerChannel();
			// Moved to the origin because the buffer starts at the region's first pixel.
			Int32Rect destRect = sourceRect.OffsetTo(0, 0);

			// Weights are stored as floats, so defaults compare exactly equal. A BGR-ordered
			// source stores them reversed as 0.114, 0.587, 0.299. That makes this true, so even
			// default weights take the ColorToGray path with weights in byte order.
			bool customWeights = this.weights[0] != (float) 0.299
			||  this.weights[1] != (float) 0.587
			||  this.weights[2] != (float) 0.114;
			
			if (channelCount == 3) {
				if (bytesPerChannel == 1) {
					if (customWeights) {
						IPP.ColorToGray_8u_C3C1R(image, image.Stride, buffer,
							stride, destRect, this.weights);
					} else {
						IPP.RGBToGray_8u_C3C1R(image, image.Stride, buffer,
							stride, destRect);
					}
				} else if (bytesPerChannel == 2) {
					if (customWeights) {
						IPP.ColorToGray_16u_C3C1R(image, image.Stride, buffer,
							stride, destRect, this.weights);
					} else {
						IPP.RGBToGray_16u_C3C1R(image, image.Stride,
							buffer, stride, destRect);
					}
				} else if (bytesPerChannel == 4) {
					if (customWeights) {
						IPP.ColorToGray_32f_C3C1R(image, image.Stride,
							buffer, stride, destRect, this.weights);
					} else {
						IPP.RGBToGray_32f_C3C1R(image, image.Stride, buffer,
							stride, destRect);
					}
				}
			} else if (channelCount == 4) {
				// The AC4 variants leave out the fourth channel, so alpha does not affect the gray
				// value.
				if (bytesPerChannel == 1) {
					if (customWeights) {
						IPP.ColorToGray_8u_AC4C1R(image, image.Stride, buffer,
							stride, destRect, this.weights);
					} else {
						IPP.RGBToGray_8u_AC4C1R(image, image.Stride, buffer,
							stride, destRect);
					}
				} else if (bytesPerChannel == 2) {
					if (customWeights) {
						IPP.ColorToGray_16u_AC4C1R(image, image.Stride, buffer,
							stride, destRect, this.weights);
					} else {
						IPP.RGBToGray_16u_AC4C1R(image, image.Stride, buffer,
							stride, destRect);
					}
				} else if (bytesPerChannel == 4) {
					if (customWeights) {
						IPP.ColorToGray_32f_AC4C1R(image, image.Stride, buffer,
							stride, destRect, this.weights);
					} else {
						IPP.RGBToGray_32f_AC4C1R(image, image.Stride, buffer,
							stride, destRect);
					}
				}
			}
			
			image.Dispose();
		}
		
		// Construction
		
		public GrayedBitmap(BitmapSource source) : this(source, 0.299, 0.587, 0.114) {}

		
		public GrayedBitmap(BitmapSource source, double r = 0.299, double g = 0.587,
			double b = 0.114)
			: base(source)
		{
			
			this.weights = new float[3];

			// Non-RGB sources are taken as blue-first, so a Bgra32 source stores 0.114, 0.587,
			// 0.299.
			if (source.Format.IsRGB()) {
				this.weights[0] = (float) r;
				this.weights[1] = (float) g;
				this.weights[2] = (float) b;
			} else {
				this.weights[0] = (float) b;
				this.weights[1] = (float) g;
				this.weights[2] = (float) r;
			}

			// An unsupported depth fails here at construction; Rgb48, with two bytes per channel,
			// gives Gray16.
			switch (source.Format.BytesPerChannel())
			{
				case 4:
					this.grayFormat = PixelFormats.Gray32Float;
					break;

				case 2:
					this.grayFormat = PixelFormats.Gray16;
					break;

				case 1:
					this.grayFormat = PixelFormats.Gray8;
					break;

				default:
					throw new ArgumentOutOfRangeException("source.Format");
			}
		}

		// Members

		readonly float[] weights = null !;
		PixelFormat grayFormat;
	}
}
