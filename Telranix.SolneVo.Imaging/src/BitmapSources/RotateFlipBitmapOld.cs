/*
 * Presents the source bitmap turned by a multiple of a quarter turn and optionally mirrored,
 * producing each requested rectangle on demand. CopyPixelsCore reduces the angle to 0–359 and maps
 * the requested output rectangle back to the source rectangle that feeds it. It copies that block
 * into an IppImage and then transposes and/or mirrors it into the caller's buffer. The Mirror and
 * Transpose helpers choose the IPP routine from the channel count and bytes per channel of Format.
 * PixelWidth and PixelHeight swap the source dimensions for quarter and three-quarter turns, so
 * the rectangles handed in are in output coordinates.
 */
using System.Windows.Media;
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Telranix.SolneVo.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
	public class RotateFlipBitmapOld : ChainedBitmap
	{
		/// <summary>
		/// Rotation in degrees, kept as given. Only values that reduce to 90, 180 or 270, or to 0
		/// with a flip set, change the pixels; any other angle is copied as is.
		/// </summary>
		private int rotate;
		/// <summary>
		/// In the unrotated case flipX reverses columns (mirror about the vertical axis) and flipY
		/// reverses rows.
		/// </summary>
		private bool flipX;
		private bool flipY;

		public RotateFlipBitmapOld(BitmapSource source, int rotate, bool flipX, bool flipY)
				: base(source)
		{
			this.rotate = rotate;
			this.flipX = flipX;
			this.flipY = flipY;
		}

		/// <summary>
		/// Mirrors a block in place, starting at src with the given row stride. The supported
		/// layouts are 1, 3 or 4 channels at 1, 2 or 4 bytes per channel, mapped to the 8u, 16u and
		/// 32f routines; any other layout returns ippStsErr and leaves the pixels untouched. The
		/// roi starts at (0,0) because src already points at the block's first pixel.
		/// </summary>
		private IppStatus Mirror(IntPtr src, int srcStep, System.Windows.Int32Size size, IppiAxis flip)
		{
			int channelCount = Format.ChannelCount();
			int bytePerChannels = Format.BytesPerChannel();

			System.Windows.Int32Rect roi = new System.Windows.Int32Rect(0, 0, size.Width, size.Height);
			if (channelCount == 1)
			{
				if (bytePerChannels == 1)
					return IPP.Mirror_8u_C1IR(src, srcStep, roi, flip);
				else if (bytePerChannels == 2)
					return IPP.Mirror_16u_C1IR(src, srcStep, roi, flip);
				else if (bytePerChannels == 4)
					return IPP.Mirror_32f_C1IR(src, srcStep, roi, flip);
			}
			else if (channelCount == 3)
			{
				if (bytePerChannels == 1)
					return IPP.Mirror_8u_C3IR(src, srcStep, roi, flip);
				else if (bytePerChannels == 2)
					return IPP.Mirror_16u_C3IR(src, srcStep, roi, flip);
				else if (bytePerChannels == 4)
					return IPP.Mirror_32f_C3IR(src, srcStep, roi, flip);
			}
			else if (channelCount == 4)
			{
				if (bytePerChannels == 1)
					return IPP.Mirror_8u_C4IR(src, srcStep, roi, flip);
				else if (bytePerChannels == 2)
					return IPP.Mirror_16u_C4IR(src, srcStep, roi, flip);
				else if (bytePerChannels == 4)
					return IPP.Mirror_32f_C4IR(src, srcStep, roi, flip);
			}
			return IppStatus.ippStsErr;
		}

		/// <summary>
		/// Uses the same dispatch as the in-place Mirror, but reads size.Width by size.Height
		/// pixels from src and writes the mirrored block to dst, each with its own stride, so src
		/// is left as it was.
		/// </summary>
		private IppStatus Mirror(IntPtr src, int srcStep, IntPtr dst, int dstStep, System.Windows.Int32Size size, IppiAxis flip)
		{
			int channelCount = Format.ChannelCount();
			int bytePerChannels = Format.BytesPerChannel();

			System.Windows.Int32Rect roi = new System.Windows.Int32Rect(0, 0, size.Width, size.Height);
			if (channelCount == 1)
			{
				if (bytePerChannels == 1)
					return IPP.Mirror_8u_C1R(src, srcStep, dst, dstStep, roi, flip);
				else if (bytePerChannels == 2)
					return IPP.Mirror_16u_C1R(src, srcStep, dst, dstStep, roi, flip);
				else if (bytePerChannels == 4)
					return IPP.Mirror_32f_C1R(src, srcStep, dst, dstStep, roi, flip);
			}
			else if (channelCount == 3)
			{
				if (bytePerChannels == 1)
					return IPP.Mirror_8u_C3R(src, srcStep, dst, dstStep, roi, flip);
				else if (bytePerChannels == 2)
					return IPP.Mirror_16u_C3R(src, srcStep, dst, dstStep, roi, flip);
				else if (bytePerChannels == 4)
					return IPP.Mirror_32f_C3R(src, srcStep, dst, dstStep, roi, flip);
			}
			else if (channelCount == 4)
			{
				if (bytePerChannels == 1)
					return IPP.Mirror_8u_C4R(src, srcStep, dst, dstStep, roi, flip);
				else if (bytePerChannels == 2)
					return IPP.Mirror_16u_C4R(src, srcStep, dst, dstStep, roi, flip);
				else if (bytePerChannels == 4)
					return IPP.Mirror_32f_C4R(src, srcStep, dst, dstStep, roi, flip);
			}
			return IppStatus.ippStsErr;
		}

		private IppStatus TransposeInPlace(IntPtr src, int srcStep, System.Windows.Int32Size size)
		{
			int channelCount = Format.ChannelCount();
			int bytePerChannels = Format.BytesPerChannel();

			System.Windows.Int32Rect roi = new System.Windows.Int32Rect(0, 0, size.Width, size.Height);
			if (channelCount == 1)
			{
				if (bytePerChannels == 1)
					return IPP.Transpose_8u_C1R(src, srcStep, src, srcStep, roi);
				else if (bytePerChannels == 2)
					return IPP.Transpose_16u_C1R(src, srcStep, src, srcStep, roi);
				else if (bytePerChannels == 4)
					return IPP.Transpose_32f_C1R(src, srcStep, src, srcStep, roi);
			}
			else if (channelCount == 3)
			{
				if (bytePerChannels == 1)
					return IPP.Transpose_8u_C3R(src, srcStep, src, srcStep, roi);
				else if (bytePerChannels == 2)
					return IPP.Transpose_16u_C3R(src, srcStep, src, srcStep, roi);
				else if (bytePerChannels == 4)
					return IPP.Transpose_32f_C3R(src, srcStep, src, srcStep, roi);
			}
			else if (channelCount == 4)
			{
				if (bytePerChannels == 1)
					return IPP.Transpose_8u_C4R(src, srcStep, src, srcStep, roi);
				else if (bytePerChannels == 2)
					return IPP.Transpose_16u_C4R(src, srcStep, src, srcStep, roi);
				else if (bytePerChannels == 4)
					return IPP.Transpose_32f_C4R(src, srcStep, src, srcStep, roi);
			}
			return IppStatus.ippStsErr;
		}

		/// <summary>
		/// Transposes a size.Width by size.Height block from src into dst, which receives
		/// size.Height columns by size.Width rows, so dst must be laid out for the swapped
		/// dimensions. An unsupported channel or byte layout returns ippStsErr.
		/// </summary>
		private IppStatus Transpose(IntPtr src, int srcStep, IntPtr dst, int dstStep, System.Windows.Int32Size size)
		{
			int channelCount = Format.ChannelCount();
			int bytePerChannels = Format.BytesPerChannel();

			System.Windows.Int32Rect roi = new System.Windows.Int32Rect(0, 0, size.Width, size.Height);
			if (channelCount == 1)
			{
				if (bytePerChannels == 1)
					return IPP.Transpose_8u_C1R(src, srcStep, dst, dstStep, roi);
				else if (bytePerChannels == 2)
					return IPP.Transpose_16u_C1R(src, srcStep, dst, dstStep, roi);
				else if (bytePerChannels == 4)
					return IPP.Transpose_32f_C1R(src, srcStep, dst, dstStep, roi);
			}
			else if (channelCount == 3)
			{
				if (bytePerChannels == 1)
					return IPP.Transpose_8u_C3R(src, srcStep, dst, dstStep, roi);
				else if (bytePerChannels == 2)
					return IPP.Transpose_16u_C3R(src, srcStep, dst, dstStep, roi);
				else if (bytePerChannels == 4)
					return IPP.Transpose_32f_C3R(src, srcStep, dst, dstStep, roi);
			}
			else if (channelCount == 4)
			{
				if (bytePerChannels == 1)
					return IPP.Transpose_8u_C4R(src, srcStep, dst, dstStep, roi);
				else if (bytePerChannels == 2)
					return IPP.Transpose_16u_C4R(src, srcStep, dst, dstStep, roi);
				else if (bytePerChannels == 4)
					return IPP.Transpose_32f_C4R(src, srcStep, dst, dstStep, roi);
			}
			return IppStatus.ippStsErr;
		}

		/// <summary>
		/// sourceRect is in rotated output coordinates. Each branch first rebuilds roi as the
		/// source rectangle whose pixels land in sourceRect, then copies and transforms that block
		/// so the buffer receives sourceRect.Width by sourceRect.Height output pixels.
		/// </summary>
		protected override void CopyPixelsCore(System.Windows.Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
		{
			System.Windows.Int32Rect roi = sourceRect;

			// C# % keeps the sign of the dividend, so -90 gives -90 and the correction turns it
			// into 270; 450 becomes 90.
			int normalizedRotate = rotate % 360;
			if (normalizedRotate < 0)
				normalizedRotate += 360;

			// Holds the copied source block for branches that need one. It stays null where base
			// or Source copies straight into the buffer, which is why the disposal at the end is
			// null-conditional.
			IppImage img = null;
			if (normalizedRotate == 0)
			{
				if (flipX)
				{
					if (flipY)
					{
						// Mirroring both axes also mirrors the rect's position. With a source 100
						// wide and sourceRect X=10, Width=30 (Right 40), roi X becomes 60,
						// covering columns 60..89, and the mirror puts column 89 at output x=10.
						roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Right(), Source.PixelHeight - roi.Bottom(), sourceRect.Width, sourceRect.Height);
						img = new IppImage(Source, roi);
						Mirror(img, img.Stride, buffer, stride, img.Size, IppiAxis.ippAxsBoth);
					}
					else
					{
						// Only columns are reversed, so only X is mirrored from the right edge and
						// rows keep sourceRect.Y.
						roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Right(), sourceRect.Y, sourceRect.Width, sourceRect.Height);
						img = new IppImage(Source, roi);
						Mirror(img, img.Stride, buffer, stride, img.Size, IppiAxis.ippAxsVertical);
					}
				}
				else if (flipY)
				{
					// Only rows are reversed, so only Y is mirrored from the bottom edge.
					roi = new System.Windows.Int32Rect(sourceRect.X, Source.PixelHeight - roi.Bottom(), sourceRect.Width, sourceRect.Height);
					img = new IppImage(Source, roi);
					Mirror(img, img.Stride, buffer, stride, img.Size, IppiAxis.ippAxsHorizontal);
				}
				else
				{
					// With no rotation and no flip, this is a plain copy through the chain.
					base.CopyPixelsCore(roi, buffer, bufferSize, stride);
				}
			}
			else if (normalizedRotate == 90)
			{
				if (flipX)
				{
					if (flipY)
					{
						// For 90 degrees, the output x range becomes a source y range and the output
						// y range a source x range counted from the right, and width and height swap.
						roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Bottom(), sourceRect.X, sourceRect.Height, sourceRect.Width);
						img = new IppImage(Source, roi);
						// Transpose writes straight into the caller's buffer at sourceRect's size.
						// The following Mirror then works in place on that output, using the img
						// size with width and height swapped.
						Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
						Mirror(buffer, stride, new System.Windows.Int32Size(img.Height, img.Width), IppiAxis.ippAxsHorizontal);
					}
					else
					{
						// Here output pixel (x, y) comes straight from source column y, row x, so
						// the transpose alone is enough.
						roi = new System.Windows.Int32Rect(sourceRect.Y, sourceRect.X, sourceRect.Height, sourceRect.Width);
						img = new IppImage(Source, roi);
						Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
					}
				}
				else if (flipY)
				{
					roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Bottom(), Source.PixelHeight - roi.Right(), sourceRect.Height, sourceRect.Width);
					img = new IppImage(Source, roi);
					Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
					Mirror(buffer, stride, new System.Windows.Int32Size(img.Height, img.Width), IppiAxis.ippAxsBoth);
				}
				else
				{
					// Example: source 100x60, so the output is 60x100. A sourceRect of (10, 20,
					// 30, 40) gives roi (20, 60-40=20, 40, 30). Source columns 20..59 become
					// output rows 20..59, and source rows 20..49 become output columns, whose
					// order the vertical-axis mirror reverses.
					roi = new System.Windows.Int32Rect(sourceRect.Y, Source.PixelHeight - roi.Right(), sourceRect.Height, sourceRect.Width);
					img = new IppImage(Source, roi);
					Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
					Mirror(buffer, stride, new System.Windows.Int32Size(img.Height, img.Width), IppiAxis.ippAxsVertical);
				}
			}
			else if (normalizedRotate == 180)
			{
				// At 180 and 270, each flip combination reads its own matching source rect.
				if (!flipX && !flipY)
				{
					roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Right(), Source.PixelHeight - roi.Bottom(), sourceRect.Width, sourceRect.Height);
					// This branch copies from Source directly into the caller's buffer and mirrors
					// it in place, so no IppImage is needed. roi.Size() equals sourceRect's size.
					Source.CopyPixels(roi, buffer, bufferSize, stride);
					Mirror(buffer, stride, roi.Size(), IppiAxis.ippAxsBoth);
				}
				else if (flipX && flipY)
				{
					// A 180-degree turn and flips on both axes cancel out, so this is a plain
					// copy.
					base.CopyPixelsCore(roi, buffer, bufferSize, stride);
				}
				else if (flipX)
				{
					// A half turn with flipX leaves columns in place and reverses rows, so only Y
					// is mirrored.
					roi = new System.Windows.Int32Rect(sourceRect.X, Source.PixelHeight - roi.Bottom(), sourceRect.Width, sourceRect.Height);
					img = new IppImage(Source, roi);
					Mirror(img, img.Stride, buffer, stride, img.Size, IppiAxis.ippAxsHorizontal);
				}
				else
				{
					// A half turn with flipY reverses columns only, so only X is mirrored.
					roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Right(), sourceRect.Y, sourceRect.Width, sourceRect.Height);
					img = new IppImage(Source, roi);
					Mirror(img, img.Stride, buffer, stride, img.Size, IppiAxis.ippAxsVertical);
				}
			}
			else if (normalizedRotate == 270)
			{
				if (!flipX && !flipY)
				{
					// Reads the same rect and runs the same steps as 90 degrees with both flips.
					roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Bottom(), sourceRect.X, sourceRect.Height, sourceRect.Width);
					img = new IppImage(Source, roi);
					Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
					Mirror(buffer, stride, new System.Windows.Int32Size(img.Height, img.Width), IppiAxis.ippAxsHorizontal);
				}
				else if (flipX && flipY)
				{
					// Uses the same rect and steps as 90 degrees without flips.
					roi = new System.Windows.Int32Rect(sourceRect.Y, Source.PixelHeight - roi.Right(), sourceRect.Height, sourceRect.Width);
					img = new IppImage(Source, roi);
					Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
					Mirror(buffer, stride, new System.Windows.Int32Size(img.Height, img.Width), IppiAxis.ippAxsVertical);
				}
				else if (flipX)
				{
					// Uses the same rect and steps as 90 degrees with flipY only.
					roi = new System.Windows.Int32Rect(Source.PixelWidth - roi.Bottom(), Source.PixelHeight - roi.Right(), sourceRect.Height, sourceRect.Width);
					img = new IppImage(Source, roi);
					Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
					Mirror(buffer, stride, new System.Windows.Int32Size(img.Height, img.Width), IppiAxis.ippAxsBoth);
				}
				else
				{
					// Same as 90 degrees with flipX only: a plain transpose.
					roi = new System.Windows.Int32Rect(sourceRect.Y, sourceRect.X, sourceRect.Height, sourceRect.Width);
					img = new IppImage(Source, roi);
					Transpose(img.Buffer, img.Stride, buffer, stride, img.Size);
				}
			}
			else
			{
				// An angle that is not a multiple of 90 copies the source untransformed.
				base.CopyPixelsCore(roi, buffer, bufferSize, stride);
			}

			img?.Dispose();
		}

		public override int PixelWidth
		{
			get
			{
				// Uses rotate directly. Because C# % keeps the sign, 90, -90 and 270 all give a
				// nonzero remainder and swap width and height.
				if (rotate % 180 != 0)
					return base.PixelHeight;
				return base.PixelWidth;
			}
		}

		public override int PixelHeight
		{
			get
			{
				if (rotate % 180 != 0)
					return base.PixelWidth;
				return base.PixelHeight;
			}
		}
	}
}
