/*
 * Bitmap buffer over an AlignedMemory block. Either the caller gives the size and stride directly,
 * or the constructor derives them from pixel dimensions rounded up to the given alignments. It
 * then registers the block's address through Initialize.
 */
using System;
using Telranix.SolneVo.Imaging.BitmapSources;

namespace Telranix.SolneVo.Imaging.Memory
{
    public class AlignedMemoryBuffer : BitmapBufferBase
    {
        private AlignedMemory _memory;

        public AlignedMemoryBuffer(int bufferSize, int stride, int alignment)
        {
            _memory = new AlignedMemory(bufferSize, alignment, false);
            IntPtr buffer = _memory.DangerousGetHandle();
            Initialize(buffer, bufferSize, stride);
        }

        public AlignedMemoryBuffer(int pixelWidth, int pixelHeight, int bytesPerPixel, int bufferAlignment, int widthAlignment = 1, int heightAlignment = 1)
        {
            // Rounds each dimension up to a multiple of its alignment. For example, width 10 with
            // widthAlignment 4 gives (13/4)*4 = 12. At 3 bytes per pixel that is 36 bytes, and
            // bufferAlignment 16 turns it into a stride of 48. A height of 5 then needs 240 bytes.
            pixelWidth = (pixelWidth + widthAlignment - 1) / widthAlignment * widthAlignment;
            pixelHeight = (pixelHeight + heightAlignment - 1) / heightAlignment * heightAlignment;
            int stride = pixelWidth * bytesPerPixel;
            stride = (stride + bufferAlignment - 1) / bufferAlignment * bufferAlignment;
            int bufferSize = stride * pixelHeight;
            _memory = new AlignedMemory(bufferSize, bufferAlignment, false);
            IntPtr buffer = _memory.DangerousGetHandle();
            Initialize(buffer, bufferSize, stride);
        }

        protected override void DisposeManagedResources()
        {
            // Only reached on explicit Dispose. On the finalizer path the base class skips managed
            // cleanup, so _memory is not disposed from here.
            _memory.Dispose();
            base.DisposeManagedResources();
        }

        protected override void DisposeUnmanagedResources()
        {
            base.DisposeUnmanagedResources();
        }
    }
}
