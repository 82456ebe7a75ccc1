/*
 * Buffer over memory from Marshal.AllocHGlobal. It frees the memory in the unmanaged phase, so
 * both explicit Dispose and finalization release it. Buffer and BufferSize throw
 * ObjectDisposedException once disposal has completed.
 */
using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging.Memory
{
    public class MemoryBuffer : BitmapBufferBase
    {
        protected IntPtr _buffer;

        protected int _bufferSize;

        public MemoryBuffer(int bufferSize)
        {
            _buffer = Marshal.AllocHGlobal(bufferSize);
            _bufferSize = bufferSize;
        }

        protected override void DisposeUnmanagedResources()
        {
            Marshal.FreeHGlobal(_buffer);
            base.DisposeUnmanagedResources();
        }

        public override IntPtr Buffer
        {
            get
            {
                ThrowIfDisposed();
                return _buffer;
            }
        }

        public override int BufferSize
        {
            get
            {
                ThrowIfDisposed();
                return _bufferSize;
            }
        }
    }
}
