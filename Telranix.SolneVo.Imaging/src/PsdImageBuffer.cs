/*
 * Owns one block of aligned native memory laid out as planes of padded rows, released through the
 * SafeHandle machinery. The constructor derives row, plane and total sizes, allocates with
 * _aligned_malloc and passes the pointer to SetHandle. ReleaseHandle frees it with _aligned_free
 * and zeroes the size, so a repeated release does nothing. ReverseEndianness swaps byte order in
 * place, row by row, through BufferAt.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;
using System.Security;
using System.Security.Permissions;

namespace Telranix.SolneVo.Imaging
{
    public sealed partial class PsdImageBuffer : SafeHandleZeroOrMinusOneIsInvalid
    {
        [DllImport("msvcrt.dll", EntryPoint = "_aligned_malloc", CallingConvention = CallingConvention.Cdecl)]
        public static extern IntPtr AlignedMalloc(IntPtr size, IntPtr alignment);

        [DllImport("msvcrt.dll", EntryPoint = "_aligned_free", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AlignedFree(IntPtr memblock);

        /// <summary>
        /// Total byte count. It is not readonly because ReleaseHandle and the failed-allocation
        /// path set it to zero, which marks the block as freed.
        /// </summary>
        private UInt32 _bufferSize;

        /// <summary>
        /// Bytes from one row's start to the next; it can exceed _rowSize because of the 4-byte and
        /// SIMD padding applied in the constructor.
        /// </summary>
        private readonly int _rowStep;
        private readonly int _width;
        private readonly int _height;
        private readonly int _bitsPerChannel;
        private readonly int _pixelSize;
        private readonly int _planes;
        private readonly int _planeStep;
        private readonly int _rowSize;

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory", SetLastError = true)]
        internal static extern void RtlMoveMemory(IntPtr Destination,
            IntPtr Source,
            UIntPtr Length);

        [DllImport("kernel32.dll", EntryPoint = "RtlFillMemory", SetLastError = true)]
        internal static extern void RtlFillMemory(IntPtr Destination,
            UIntPtr Length,
            byte Fill);

        [DllImport("kernel32.dll", EntryPoint = "RtlZeroMemory", SetLastError = true)]
        internal static extern void RtlZeroMemory(IntPtr Destination,
            UIntPtr Length);

        /// <summary>
        /// Example: width 100 at 16 bits gives _rowSize (1600+7)/8 = 200 and a 4-byte-aligned step
        /// of (1600+31)/32*4 = 200. The default 32-byte padding raises that to (200+31)/32*32 =
        /// 224. Height 10 with 3 planes then gives _planeStep 2240 and _bufferSize 6720. The
        /// checked blocks turn overflow into an OverflowException.
        /// </summary>
        public PsdImageBuffer(int bitsPerChannel, int width, int height, int planeCount, int padSIMDBytes = 32, bool doZeroBytes = false) : base(true)
        {
            _width = width;
            _height = height;
            _bitsPerChannel = bitsPerChannel;
            _pixelSize = (bitsPerChannel + 7) / 8;
            _planes = planeCount;

            _rowSize = checked((width * bitsPerChannel + 7) / 8);
            _rowStep = checked(((width * bitsPerChannel + 31) / 32) * 4);

            if (padSIMDBytes != 0)
                _rowStep = checked(((_rowStep + padSIMDBytes - 1) / padSIMDBytes) * padSIMDBytes);

            _planeStep = checked(_rowStep * _height);
            _bufferSize = checked((UInt32)_planeStep * (UInt32)planeCount);


            // A zero width, height, bit depth or plane count makes the size zero and is rejected
            // here, before any allocation.
            if (_bufferSize == 0)
                throw new ArgumentOutOfRangeException("_size", "size must be greater than zero");

            // The alignment argument is padSIMDBytes, the same value used for row padding, or 1
            // when padding is disabled.
            IntPtr p = AlignedMalloc(new IntPtr((long)this._bufferSize), new IntPtr(padSIMDBytes != 0 ? padSIMDBytes : 1));

            if (p == IntPtr.Zero)
            {
                // Zeroing the size means a later Clear, which calls ReleaseHandle directly, skips
                // AlignedFree.
                _bufferSize = 0;
                throw new OutOfMemoryException();
            }

            if (doZeroBytes) RtlZeroMemory(p, new UIntPtr(this._bufferSize));

            this.SetHandle(p);
        }

        /// <summary>
        /// Frees the block through ReleaseHandle directly; the zeroed size makes any later release
        /// skip AlignedFree.
        /// </summary>
        public void Clear()
        {
            ReleaseHandle();
        }

        /// <summary>
        /// Bit depths other than 16 or 32 leave the data unchanged. Only Width samples per row are
        /// swapped, so row padding is untouched. A 32-bit sample stored as 11 22 33 44 becomes 44
        /// 33 22 11.
        /// </summary>
        public unsafe void ReverseEndianness()
        {
            if (this.BitsPerChannel == 16)
            {
                for (int p = 0; p < Planes; p++)
                    for (int p1 = 0; p1 < Height; p1++)
                    {
                        byte* px = ((byte*)BufferAt(p, p1, 0)) + 0;

                        for (int px1 = 0; px1 < Width; px1++)
                        {
                            byte swaphold = *(px + 0);
                            *(px + 0) = *(px + 1);
                            *(px + 1) = swaphold;

                            px += 2;
                        }
                    }
            }
            else if (this.BitsPerChannel == 32)
            {
                for (int p = 0; p < Planes; p++)
                    for (int p1 = 0; p1 < Height; p1++)
                    {
                        byte* px = ((byte*)BufferAt(p, p1, 0)) + 0;

                        for (int px1 = 0; px1 < Width; px1++)
                        {
                            byte swaphold0 = *(px + 0);
                            byte swaphold1 = *(px + 1);

                            *(px + 0) = *(px + 3);
                            *(px + 1) = *(px + 2);

                            *(px + 2) = swaphold1;
                            *(px + 3) = swaphold0;

                            px += 4;
                        }
                    }
            }
        }

        public int Width => _width;

        public int Height => _height;

        public int Planes => _planes;

        public int BitsPerChannel => _bitsPerChannel;

        public int PixelSize => _pixelSize;

        public UInt32 BufferSize => _bufferSize;

        public int PlaneStep => _planeStep;

        public int RowStep => _rowStep;

        public IntPtr Buffer => this.DangerousGetHandle();

        public unsafe Single* Buffer_real32() => (Single*)Buffer;

        protected override bool ReleaseHandle()
        {
            if (_bufferSize > 0)
            {
                AlignedFree(this.Buffer);
                _bufferSize = 0;
            }

            return true;
        }

        /// <summary>
        /// A null buffer converts to IntPtr.Zero instead of throwing.
        /// </summary>
        public static implicit operator IntPtr(PsdImageBuffer block)
        {
            if (block != null)
                return block.Buffer;
            else
                return IntPtr.Zero;
        }
    }
}
