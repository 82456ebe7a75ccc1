/*
 * Allocates global memory alignment-1 bytes larger than asked and gives the first aligned address
 * inside it to the SafeHandle, keeping the raw pointer for release.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory
{
    public class HGlobal : SafeHandleZeroOrMinusOneIsInvalid
    {
        private IntPtr _buffer;
        private int _alignmentOffset;
        private int _bufferSize;

        public HGlobal(int cb, int alignment)
            : base(true)
        {
            _buffer = Marshal.AllocHGlobal(cb + alignment - 1);
            // Address 0x1005 with alignment 16: 0x1005 % 16 = 5, offset (16-5)%16 = 11, handle at
            // 0x1010; an already aligned address gives offset 0.
            _alignmentOffset = (alignment - (int)(_buffer.ToInt64() % alignment)) % alignment;
            var ptr = IntPtr.Add(_buffer, _alignmentOffset);
            SetHandle(ptr);

            ByteLength = cb;
            GC.AddMemoryPressure(ByteLength);
        }

        public int ByteLength { get => _bufferSize; set => _bufferSize = value; }

        protected override bool ReleaseHandle()
        {
            GC.RemoveMemoryPressure(ByteLength);
            // The raw pointer is freed, not handle, which may be offset from it.
            Marshal.FreeHGlobal(_buffer);

            return true;
        }
    }
}
