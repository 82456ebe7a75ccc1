/*
 * Wraps .NET NativeMemory for aligned allocation, freeing and zeroing, and imports two kernel32
 * calls that release handles and mapped views.
 */
using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Aligned native memory and the kernel32 handle calls used by the safe handles.
    /// </summary>
    public static unsafe class NativeMethods
    {
        [Flags]
        public enum GenericAccessRights : uint
        {
            GENERIC_ALL = 0x10000000,
            GENERIC_EXECUTE = 0x20000000,
            GENERIC_WRITE = 0x40000000,
            GENERIC_READ = 0x80000000
        }

        /// <summary>
        /// Memory from this must be released with AlignedFree, not a plain free; the alignment must
        /// be a power of two.
        /// </summary>
        public static IntPtr AlignedMalloc(IntPtr size, IntPtr alignment)
            => (IntPtr)NativeMemory.AlignedAlloc((nuint)(nint)size, (nuint)(nint)alignment);

        public static void AlignedFree(IntPtr ptr)
            => NativeMemory.AlignedFree((void*)ptr);

        public static void ZeroMemory(IntPtr ptr, UIntPtr count)
            => NativeMemory.Clear((void*)ptr, (nuint)count);

        /// <summary>
        /// SetLastError lets callers read the Win32 error with Marshal.GetLastWin32Error when false
        /// is returned.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool CloseHandle(IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool UnmapViewOfFile(IntPtr baseAddress);
    }
}
