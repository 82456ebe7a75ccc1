/*
 * Presents a source bitmap rotated and/or flipped by one of the eight distinct RotateFlipType
 * orientations, producing the reoriented pixels in CopyPixelsCore. A request for a rectangle of
 * the output first goes through RotateFlipHelper.GetSrcRoi, which finds the matching rectangle of
 * Source. IppImage.Create then loads that region, and IPP transpose and mirror calls write it
 * reoriented into the caller's buffer. The private Mirror and Transpose overloads pick the IPP
 * routine from the pixel format's channel count and bytes per channel. PixelWidth and PixelHeight
 * swap whenever the orientation includes a quarter turn, so the reported size matches the data
 * that CopyPixelsCore writes.
 */
using Telranix.SolneVo.Imaging;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Wraps Source through ChainedBitmap; the only state it adds is the orientation, which every
    /// pixel and size query here reads.
    /// </summary>
    public class RotateFlipBitmap : ChainedBitmap
    {
        /// <summary>
        /// Backing store for RotateFlipType; its default value 0 is RotateNoneFlipNone, but both
        /// constructors assign it.
        /// </summary>
        private System.Drawing.RotateFlipType _rotateFlipType;

        public RotateFlipBitmap(BitmapSource source, System.Drawing.RotateFlipType rotateFlipType) : base(source)
        {
            // Any of the eight distinct values is accepted; alias names such as Rotate180FlipXY
            // share a numeric value with one of them and behave identically.
            RotateFlipType = rotateFlipType;
        }

        public RotateFlipBitmap(BitmapSource source, ExifOrientation from, ExifOrientation to) : base(source)
        {
            // Undoes the from orientation and then applies the to orientation, since Combine
            // applies its first argument first. Example: from Rotate90 to Normal gives the inverse
            // of Rotate90FlipNone, which is Rotate270FlipNone, combined with the identity, so the
            // bitmap is turned 270°. An ExifOrientation without a case in FromExifOrientation
            // throws ArgumentOutOfRangeException.
            RotateFlipType = RotateFlipHelper.Combine(RotateFlipHelper.GetInverse(RotateFlipHelper.FromExifOrientation(from)), RotateFlipHelper.FromExifOrientation(to));
        }

        public bool IsTurned
        {
            // True for the quarter-turn orientations, where the output's width and height are the
            // base height and width.
            get { return RotateFlipHelper.IsTurned(RotateFlipType); }
        }

        // No rotation nor flip: fall back immediately to base method.
        protected override void CopyPixelsCore(Int32Rect sourceRect, IntPtr buffer, int bufferSize, int stride)
        {
            if ((RotateFlipType == System.Drawing.RotateFlipType.RotateNoneFlipNone) || (RotateFlipType == System.Drawing.RotateFlipType.RotateNoneFlipNone))
            {
                base.CopyPixelsCore(sourceRect, buffer, bufferSize, stride);
                return;
            }

            // sourceRect is in output coordinates; GetSrcRoi returns the Source rectangle whose
            // pixels land in it, with width and height swapped for turned types. Example:
            // Rotate270FlipNone on an 800×600 source maps output (0,0,100,50) to source (800−50,
            // 0, 50, 100) = (750,0,50,100).
            Int32Rect srcRoi = RotateFlipHelper.GetSrcRoi(sourceRect, RotateFlipType, new Int32Size(Source.PixelWidth, Source.PixelHeight));
            // The IPP calls below take srcImg.Size as the block to transform, so it has to be the
            // ROI size; for turned types the output block is that size with its axes swapped.
            var srcImg = IppImage.Create(Source, srcRoi);

            if ((RotateFlipType == System.Drawing.RotateFlipType.Rotate90FlipNone) || (RotateFlipType == System.Drawing.RotateFlipType.Rotate90FlipNone))
            {
                // Transpose writes the block into the caller's buffer with the caller's stride,
                // and the in-place mirror then works on that buffer, so the mirror runs only after
                // a successful transpose. Transpose plus a left-right mirror is the clockwise
                // quarter turn: source pixel (x,y) ends at (H−1−y, x).
                if (Transpose(srcImg.Buffer, srcImg.Stride, buffer, stride, srcImg.Size) == IppStatus.ippStsNoErr)
                {
                    // The size is swapped because buffer now holds the transposed block, Height
                    // wide and Width tall.
                    Mirror(buffer, stride, new Int32Size(srcImg.Height, srcImg.Width), IppiAxis.ippAxsVertical);
                }
            }
            else if ((RotateFlipType == System.Drawing.RotateFlipType.Rotate180FlipNone) || (RotateFlipType == System.Drawing.RotateFlipType.Rotate180FlipNone))
            {
                // A half turn needs no transpose: a single mirror about both axes copies the
                // source block straight into buffer.
                Mirror((IntPtr)srcImg, srcImg.Stride, buffer, stride, srcImg.Size, IppiAxis.ippAxsBoth);
            }
            else if ((RotateFlipType == System.Drawing.RotateFlipType.Rotate270FlipNone) || (RotateFlipType == System.Drawing.RotateFlipType.Rotate270FlipNone))
            {
                // Transpose followed by a top-bottom mirror gives the 270° turn: source pixel
                // (x,y) ends at (y, W−1−x).
                if (Transpose(srcImg.Buffer, srcImg.Stride, buffer, stride, srcImg.Size) == IppStatus.ippStsNoErr)
                {
                    Mirror(buffer, stride, new Int32Size(srcImg.Height, srcImg.Width), IppiAxis.ippAxsHorizontal);
                }
            }
            else if ((RotateFlipType == System.Drawing.RotateFlipType.RotateNoneFlipX) || (RotateFlipType == System.Drawing.RotateFlipType.RotateNoneFlipX))
            {
                // Flip X is a left-right mirror, which IPP calls the vertical axis.
                Mirror((IntPtr)srcImg, srcImg.Stride, buffer, stride, srcImg.Size, IppiAxis.ippAxsVertical);
            }
            else if ((RotateFlipType == System.Drawing.RotateFlipType.RotateNoneFlipY) || (RotateFlipType == System.Drawing.RotateFlipType.RotateNoneFlipY))
            {
                // Flip Y is a top-bottom mirror about IPP's horizontal axis.
                Mirror((IntPtr)srcImg, srcImg.Stride, buffer, stride, srcImg.Size, IppiAxis.ippAxsHorizontal);
            }
            else if ((RotateFlipType == System.Drawing.RotateFlipType.Rotate90FlipX) || (RotateFlipType == System.Drawing.RotateFlipType.Rotate90FlipX))
            {
                // Rotate90FlipX is a plain transpose: the quarter turn (x,y)→(H−1−y, x) followed
                // by a left-right mirror gives (y, x), so no mirror step is needed.
                Transpose(srcImg.Buffer, srcImg.Stride, buffer, stride, srcImg.Size);
            }
            else if ((RotateFlipType == System.Drawing.RotateFlipType.Rotate90FlipY) || (RotateFlipType == System.Drawing.RotateFlipType.Rotate90FlipY))
            {
                // A quarter turn followed by a top-bottom flip equals a transpose plus a mirror
                // about both axes: (x,y)→(H−1−y, W−1−x).
                if (Transpose(srcImg.Buffer, srcImg.Stride, buffer, stride, srcImg.Size) == IppStatus.ippStsNoErr)
                {
                    Mirror(buffer, stride, new Int32Size(srcImg.Height, srcImg.Width), IppiAxis.ippAxsBoth);
                }
            }

            // Releases the ROI image once buffer has been written by whichever branch ran.
            srcImg.Dispose();
        }

        /// <summary>
        /// Setting it later changes IsTurned, the reported pixel size and the mapping used by the
        /// next CopyPixelsCore call.
        /// </summary>
        public System.Drawing.RotateFlipType RotateFlipType
        {
            get { return _rotateFlipType; }
            set { _rotateFlipType = value; }
        }

        /// <summary>
        /// In-place mirror of a block already in the buffer, used after a transpose. Format picks
        /// the routine: 1, 3 or 4 channels by 1, 2 or 4 bytes per channel select the 8u, 16u and
        /// 32f IPP variants; any other combination returns ippStsErr without calling IPP.
        /// </summary>
        private IppStatus Mirror(IntPtr srcDstBuffer, int srcDstBufferStride, Int32Size bufferSize, IppiAxis mirror)
        {
            int channelCount = Format.ChannelCount();
            int bytesPerChannel = Format.BytesPerChannel();
            // The IPP wrappers take the block size as an Int32Rect anchored at 0,0; only its width
            // and height matter.
            var size = new Int32Rect(0, 0, bufferSize.Width, bufferSize.Height);

            if (channelCount == 1)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Mirror_8u_C1IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Mirror_16u_C1IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Mirror_32f_C1IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
            }
            else if (channelCount == 3)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Mirror_8u_C3IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Mirror_16u_C3IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Mirror_32f_C3IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
            }
            else if (channelCount == 4)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Mirror_8u_C4IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Mirror_16u_C4IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Mirror_32f_C4IR(srcDstBuffer, srcDstBufferStride, size, mirror);
                }
            }

            return IppStatus.ippStsErr;
        }

        /// <summary>
        /// Copying mirror from srcBuffer to dstBuffer, each with its own stride, so input and
        /// output rows may have different padding; format dispatch and the ippStsErr fallback match
        /// the in-place overload.
        /// </summary>
        private IppStatus Mirror(IntPtr srcBuffer, int srcBufferStride, IntPtr dstBuffer, int dstBufferStride, Int32Size bufferSize, IppiAxis mirror)
        {
            int channelCount = Format.ChannelCount();
            int bytesPerChannel = Format.BytesPerChannel();
            var size = new Int32Rect(0, 0, bufferSize.Width, bufferSize.Height);

            if (channelCount == 1)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Mirror_8u_C1R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Mirror_16u_C1R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Mirror_32f_C1R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
            }
            else if (channelCount == 3)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Mirror_8u_C3R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Mirror_16u_C3R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Mirror_32f_C3R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
            }
            else if (channelCount == 4)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Mirror_8u_C4R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Mirror_16u_C4R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Mirror_32f_C4R(srcBuffer, srcBufferStride, dstBuffer, dstBufferStride, size, mirror);
                }
            }

            return IppStatus.ippStsErr;
        }

        /// <summary>
        /// Transposes passing the same pointer and stride as both source and destination; format
        /// dispatch matches the other helpers.
        /// </summary>
        private IppStatus IppiTranspose(IntPtr srcBuffer, int srcBufferStride, Int32Size bufferSize)
        {
            int channelCount = Format.ChannelCount();
            int bytesPerChannel = Format.BytesPerChannel();
            var size = new Int32Rect(0, 0, bufferSize.Width, bufferSize.Height);

            if (channelCount == 1)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Transpose_8u_C1R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Transpose_16u_C1R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Transpose_32f_C1R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
            }
            else if (channelCount == 3)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Transpose_8u_C3R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Transpose_16u_C3R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Transpose_32f_C3R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
            }
            else if (channelCount == 4)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Transpose_8u_C4R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Transpose_16u_C4R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Transpose_32f_C4R(srcBuffer, srcBufferStride, srcBuffer, srcBufferStride, size);
                }
            }

            return IppStatus.ippStsErr;
        }

        /// <summary>
        /// Copies the bufferSize block from srcBuffer into dstBuffer transposed, so dstBuffer
        /// receives a block bufferSize.Height wide and bufferSize.Width tall, which is why callers
        /// swap the size for the following mirror. Unsupported formats return ippStsErr, and
        /// CopyPixelsCore then skips its mirror step.
        /// </summary>
        private IppStatus Transpose(IntPtr srcBuffer, int srcBufferStride, IntPtr dstBuffer, int destBufferStride, Int32Size bufferSize)
        {
            int channelCount = Format.ChannelCount();
            int bytesPerChannel = Format.BytesPerChannel();
            var size = new Int32Rect(0, 0, bufferSize.Width, bufferSize.Height);

            if (channelCount == 1)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Transpose_8u_C1R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Transpose_16u_C1R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Transpose_32f_C1R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
            }
            else if (channelCount == 3)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Transpose_8u_C3R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Transpose_16u_C3R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Transpose_32f_C3R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
            }
            else if (channelCount == 4)
            {
                if (bytesPerChannel == 1)
                {
                    return IPP.Transpose_8u_C4R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
                else if (bytesPerChannel == 2)
                {
                    return IPP.Transpose_16u_C4R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
                else if (bytesPerChannel == 4)
                {
                    return IPP.Transpose_32f_C4R(srcBuffer, srcBufferStride, dstBuffer, destBufferStride, size);
                }
            }

            return IppStatus.ippStsErr;
        }

        //Implements properties

        public override int PixelWidth
        {
            // Example: an 800×600 base turned by 90° or 270° reports 600 wide; the flips alone
            // keep 800.
            get { return IsTurned ? base.PixelHeight : base.PixelWidth; }
        }

        public override int PixelHeight
        {
            // Mirrors the width rule: a turned 800×600 base reports 800 tall.
            get { return IsTurned ? base.PixelWidth : base.PixelHeight; }
        }
    }
}
