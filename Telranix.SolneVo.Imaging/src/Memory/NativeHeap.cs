/*
 * Manages a private, growable Win32 heap created with no initial or maximum size, and keeps a
 * running byte count of the blocks it hands out. Allocate and Free measure each block with
 * VirtualQueryHeap, so the count reflects the reported block size rather than the requested one.
 * Both can optionally report that size to the GC as memory pressure. Dispose destroys the heap
 * once; after that, Allocate and Free throw.
 */
using Microsoft.Win32.SafeHandles;

using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;

using static Telranix.SolneVo.Imaging.Memory.SafeNativeMethods;

namespace Telranix.SolneVo.Imaging.Memory;

sealed class NativeHeap : IDisposable
{
    private IntPtr _heap;
    private bool _fDisposed;
    private ulong _cbAllocated;

    public ulong cbAllocated() { return _cbAllocated; }

    public unsafe NativeHeap()
    {
        _heap = HeapCreate(
            (0u),
            IntPtr.Zero, IntPtr.Zero);

        // Try to turn on the low fragmentation heap ... IGNORE failures!
        try
        {
            uint lfhSetting = 2u;
            HeapSetInformation(_heap, 0, (void*)&lfhSetting, 4);
        }
        catch { /* ignore the error in all cases */ }

        _fDisposed = false;
        _cbAllocated = 0;
    }

    public void Dispose()
    {
        Dispose( true );
        GC.SuppressFinalize( this );
    }

    private void Dispose(bool disposing)
    {
        if(!_fDisposed)
        {
            HeapDestroy(_heap);
            _heap = IntPtr.Zero;
            _fDisposed = true;
        }
    }

    public IntPtr Allocate(ulong cbAlloc, bool bTrackAllocation)
    {
        if(_heap == IntPtr.Zero)
        {
            throw new System.InvalidOperationException("Heap has already been destroyed");
        }
            
        IntPtr pMem = IntPtr.Zero;

        pMem = HeapAlloc(_heap, 0, (UIntPtr)cbAlloc);

        // An allocation failure is reported as IntPtr.Zero, not as an exception, and leaves the
        // counter unchanged.
        if (pMem == IntPtr.Zero)
        {
            return pMem;
        }
        else
        {
            cbAlloc = VirtualQueryHeap(_heap, 0, pMem);
            _cbAllocated += cbAlloc;

            if( bTrackAllocation && cbAlloc > 0 )
            {
                // Pressure is added only on request, so Free must be called with the same
                // bTrackAllocation value to remove the same amount.
                GC.AddMemoryPressure((long)cbAlloc);
            }

            return pMem;
        }
    }

    public void  Free(IntPtr lpMem, bool bTrackAllocation)
    {
        if(_heap == IntPtr.Zero)
        {
            throw new System.InvalidOperationException("Heap has already been destroyed");
        }
            
        uint cbFree = VirtualQueryHeap(_heap, 0, lpMem);
        // The size is checked before HeapFree, so a bad block leaves both the heap and the counter
        // untouched.
        if (cbFree == uint.MaxValue)
        {
            throw new System.InvalidOperationException("VirtualQuery returned a wrong size.");
        }

        if (!HeapFree(_heap, 0, lpMem))
        {
            throw new System.InvalidOperationException("HeapFree returned an error: " + Marshal.GetLastWin32Error());
        }

        _cbAllocated -= cbFree;

        if( bTrackAllocation && cbFree > 0 )
        {
            GC.RemoveMemoryPressure( (long)cbFree );
        }
    }

    /// <summary>
    /// Reports the same measured size that Allocate and Free use for their accounting.
    /// </summary>
    public uint GetBlockSize(IntPtr lpMem)
    {
        return VirtualQueryHeap(_heap, 0, lpMem);
    }
}
