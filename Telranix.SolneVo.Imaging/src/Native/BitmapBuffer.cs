using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging.Memory
{
    public partial class BitmapBuffer
    {
        /// <summary>
        /// Allocates zeroed rows of pixelWidth * bytesPerPixel bytes, each rounded up to alignment
        /// bytes and starting on an alignment boundary. The size is reported to the GC as memory
        /// pressure.
        /// </summary>
        public BitmapBuffer(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment)
        {
            alignment = System.Math.Max(1, alignment);
            int stride = (pixelWidth * bytesPerPixel + alignment - 1) / alignment * alignment;
            int bufferSize = stride * pixelHeight;
            _buffer = Marshal.AllocHGlobal(bufferSize + alignment - 1);
            _memoryPressure = bufferSize + alignment - 1;
            GC.AddMemoryPressure(_memoryPressure);
            IntPtr aligned = (_buffer + (alignment - 1)) / alignment * alignment;
            MemoryUtil.ZeroMemory(aligned, bufferSize);
            Initialize(aligned, bufferSize, stride);
        }

        protected override void DisposeUnmanagedResources()
        {
            if (_buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_buffer);
                _buffer = IntPtr.Zero;
            }
            base.DisposeUnmanagedResources();
        }
    }
}
