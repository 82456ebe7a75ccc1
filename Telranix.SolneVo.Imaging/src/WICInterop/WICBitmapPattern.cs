/*
 * Describes a byte pattern used to recognise a stream's format, with a sequential layout whose
 * fields are marshalled in declaration order.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public struct WICBitmapPattern
    {
        /// <summary>
        /// Byte offset in the stream at which Pattern is compared.
        /// </summary>
        public UInt64 Position;
        public UInt32 Length;

        // Native type is unsigned char* so it's incompatible with byte[]
        // https://learn.microsoft.com/en-us/windows/win32/api/wincodec/nn-wincodec-iwicbitmap?redirectedfrom=MSDN
        public IntPtr Pattern;
        /// <summary>
        /// Mask is a raw unmanaged pointer, just like Pattern, and is not copied into managed
        /// memory.
        /// </summary>
        public IntPtr Mask;

        /// <summary>
        /// UnmanagedType.Bool marshals this field as a 4-byte Win32 BOOL rather than a single byte.
        /// </summary>
        [MarshalAs(UnmanagedType.Bool)]
        public bool EndOfStream;
    }
}
