using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging.LibRaw.Windows
{
    /// <summary>
    /// The C runtime allocation calls (calloc, free, memset to zero) used for native tables.
    /// </summary>
    public static unsafe class windows
    {
        public static IntPtr calloc(IntPtr count, IntPtr size)
            => (IntPtr)NativeMemory.AllocZeroed((nuint)(nint)count, (nuint)(nint)size);

        public static void free(IntPtr ptr)
            => NativeMemory.Free((void*)ptr);

        public static void memset(IntPtr ptr, UIntPtr count)
            => NativeMemory.Clear((void*)ptr, (nuint)count);
    }
}
