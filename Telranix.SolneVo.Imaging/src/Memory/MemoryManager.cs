/*
 * Tracks BitmapBuffer instances it creates. Alloc builds one and sets its Manager back-reference.
 * Free disposes a buffer, then drops it from the list. TotalAllocated sums the sizes of the
 * buffers still listed, widening each to long so the total cannot overflow int.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telranix.SolneVo.Imaging.Memory
{
    public class MemoryManager
    {
        private List<BitmapBufferBase> _buffers = new List<BitmapBufferBase>();

        public void Alloc(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment)
        {
            BitmapBuffer bitmapBuffer = new BitmapBuffer(pixelWidth, pixelHeight, bytesPerPixel, alignment);
            bitmapBuffer.Manager = this;
            _buffers.Add(bitmapBuffer);
        }

        public void Free(BitmapBufferBase buffer)
        {
            buffer.Dispose();
            // A buffer that is not in the list is still disposed, and Remove then simply returns
            // false.
            _buffers.Remove(buffer);
        }

        public long TotalAllocated
        {
            get
            {
                return _buffers.Sum((BitmapBufferBase b) => (long)b.BufferSize);
            }
        }
    }
}
