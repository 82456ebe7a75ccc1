/*
 * Owns native blocks allocated with a requested alignment inside a SafeHandle, so ReleaseHandle
 * frees them when the handle is disposed or finalized. Each allocation reports its size to the GC
 * as memory pressure and adds to static counts of live buffers and bytes, which release reverses.
 * AlignedBuffer2D builds a bitmap buffer on it and supplies the size arithmetic for padded,
 * bordered 2D layouts.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using Telranix.SolneVo.Imaging.MemoryOperations;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory
{
    public unsafe class AlignedMemory : SafeHandleZeroOrMinusOneIsInvalid
    {
        private bool _addTrace;
        private static long _allocatedMemory;

        private static int _bufferCount;
        private static int _bufferTotal;
        private int _bufferId;

        private int _bufferSize;

        public AlignedMemory(int cb, int alignment, bool addTrace = false)
            : base(true)
        {
            // Zero or negative sizes throw before anything is allocated.
            if (cb <= 0)
                throw new ArgumentOutOfRangeException($"{nameof(cb)}({cb}) <= 0");

            var ptr = Mem.AllocZero(cb, alignment);
            if (ptr == IntPtr.Zero)
                throw new OutOfMemoryException($"_aligned_malloc({cb}, {alignment}) failed");


            // Pressure is added only once allocation has succeeded; ReleaseHandle removes the same
            // ByteLength.
            GC.AddMemoryPressure(cb);

            // From here the SafeHandle owns ptr, and ReleaseHandle frees it.
            SetHandle(ptr);

            MemoryUtil.ZeroMemory(ptr, cb);

            // ReleaseHandle subtracts ByteLength from the byte count and from the memory pressure,
            // so it must still equal cb at that point.
            ByteLength = cb;

            _bufferCount++;
            _allocatedMemory += ByteLength;
            _bufferId = ++_bufferTotal;
            _addTrace = addTrace;
        }

        public int ByteLength { get => _bufferSize; set => _bufferSize = value; }

        protected override bool ReleaseHandle()
        {
            _bufferCount--;
            _allocatedMemory -= ByteLength;

            // Checked only in debug builds.
            Debug.Assert(_bufferCount >= 0 && _allocatedMemory >= 0);

            Mem.Free(handle);

            GC.RemoveMemoryPressure(ByteLength);

            return true;
        }

        /// <summary>
        /// 1048576 bytes prints as 1.00 MB.
        /// </summary>
        public override string ToString() => $"{ByteLength / (1024.0 * 1024.0):F2} MB";
    }

    public unsafe partial class AlignedBuffer2D : AlignedMemory, IBitmapBuffer
    {
        /// <summary>
        /// Rounds up to a multiple: Align(100, 64) is 128, and Align(128, 64) stays 128.
        /// </summary>
        public static int Align(int val, int alignment) => (val + alignment - 1) / alignment * alignment;

        /// <summary>
        /// The right border joins the width before width alignment, the left border is a separate
        /// aligned block, and top and bottom add whole rows. Width 100, height 50, 4 bytes,
        /// alignment 64, width and height alignment 16 and 8, borders 2: row = Align(112*4, 64)+64
        /// = 512, rows = 56+4 = 60, total 30720.
        /// </summary>
        public static int ComputeBufferSize(int width, int height, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment,
            int borderLeft, int borderTop, int borderRight, int borderBottom)
        {
            var borderBottomLeft = Align(borderLeft * bytesPerPixel, alignment);
            var alignedBufferSize = Align(Align(width + borderRight, widthAlignment) * bytesPerPixel, alignment) + borderBottomLeft;
            var bufferSize = ((height + heightAlignment - 1) / heightAlignment * heightAlignment) + (borderTop + borderBottom);
            return alignedBufferSize * bufferSize;
        }

        #region fields
#pragma warning disable CS0649 //internal exposed field
        private int _alignedBufferSize;
        private int _borderLeft;
        private int _borderRight;
        private int _borderTop;
        private int _borderBottom;
        private int _startOffset;
        private int _pixelWidth;
        private int _pixelHeight;
        private int _tileWidth;
        private int _tileHeight;
        private int _bytesPerPixel;
        #endregion fields

        #region Properties
        public int Stride => _alignedBufferSize;

        public int BorderLeft => _borderLeft;

        public int BorderRight => _borderRight;

        public int BorderTop => _borderTop;

        public int BorderBottom => _borderBottom;

        public int Width => _pixelWidth;

        public int Height => _pixelHeight;

        public int TileWidth => _tileWidth;

        public int TileHeight => _tileHeight;

        public int StartOffset => _startOffset;

        public int BufferSize => ByteLength;
        #endregion Properties

        public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, bool addTrace = false)
            : this(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, 0, 0, 0, 0, addTrace)
        { }

        /// <summary>
        /// One border value for all four sides.
        /// </summary>
        public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, int border, bool addTrace = false)
            : this(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, border, border, border, border, addTrace)
        { }

        /// <summary>
        /// borderWidth is used for left and right, borderHeight for top and bottom.
        /// </summary>
        public AlignedBuffer2D(int pixelWidth, int pixelHeight, int bytesPerPixel, int alignment, int widthAlignment, int heightAlignment, int borderWidth, int borderHeight, bool addTrace = false)
            : this(pixelWidth, pixelHeight, bytesPerPixel, alignment, widthAlignment, heightAlignment, borderWidth, borderHeight, borderWidth, borderHeight, addTrace)
        { }
    }
}
