using System;

namespace Telranix.SolneVo.Imaging.Memory
{
    /// <summary>
    /// Copies between pixel buffers of different strides.
    /// </summary>
    public class BufferUtil
    {
        /// <summary>
        /// Copies height rows of rowBytes bytes from source (starting sourceOffset bytes in, rows
        /// sourceStride apart) to destination (starting destinationOffset bytes in, rows
        /// destinationStride apart). The sizes are the bytes each buffer holds from its pointer; a
        /// copy that would leave either buffer throws ArgumentException.
        /// </summary>
        public static unsafe void CopyPixelBuffer(IntPtr destination, int destinationSize, int destinationStride, int destinationOffset,
            IntPtr source, int sourceSize, int sourceStride, int sourceOffset, int height, int rowBytes)
        {
            if (height <= 0 || rowBytes <= 0)
            {
                return;
            }
            if ((long)destinationOffset + (long)(height - 1) * destinationStride + rowBytes > destinationSize
                || (long)sourceOffset + (long)(height - 1) * sourceStride + rowBytes > sourceSize)
            {
                throw new ArgumentException("The copy does not fit in the buffers.");
            }
            byte* dst = (byte*)destination + destinationOffset;
            byte* src = (byte*)source + sourceOffset;
            for (int y = 0; y < height; y++)
            {
                Buffer.MemoryCopy(src + (long)y * sourceStride, dst + (long)y * destinationStride, rowBytes, rowBytes);
            }
        }

        public static void CopyPixelBuffer(IntPtr destination, int destinationSize, int destinationStride,
            IntPtr source, int sourceSize, int sourceStride, int height, int rowBytes)
        {
            CopyPixelBuffer(destination, destinationSize, destinationStride, 0, source, sourceSize, sourceStride, 0, height, rowBytes);
        }
    }
}
