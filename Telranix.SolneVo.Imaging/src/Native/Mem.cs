using System;
using System.Runtime.InteropServices;

namespace Telranix.SolneVo.Imaging.MemoryOperations;

/// <summary>
/// Aligned native memory, zero-filled on allocation.
/// </summary>
public static unsafe class Mem
{
    /// <summary>
    /// alignment must be a power of two. A failed allocation throws OutOfMemoryException rather
    /// than returning zero.
    /// </summary>
    public static IntPtr AllocZero(int cb, int alignment)
    {
        var ptr = NativeMemory.AlignedAlloc((nuint)cb, (nuint)alignment);
        NativeMemory.Clear(ptr, (nuint)cb);
        return (IntPtr)ptr;
    }

    public static void Free(IntPtr ptr)
    {
        // Only pointers from AllocZero belong here, since aligned blocks need the aligned free.
        NativeMemory.AlignedFree((void*)ptr);
    }
}
