using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Owns one reference to a COM interface pointer returned by WIC/MIL and releases it when closed
/// (the managed side of WPF's internal SafeMILHandle). The memory the native object holds is
/// reported to the GC while the handle lives.
/// </summary>
public class SafeMILHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    private SafeMILHandleMemoryPressure _gcPressure;

    public SafeMILHandle()
        : base(true)
    {
    }

    public SafeMILHandle(IntPtr handle)
        : base(true)
    {
        SetHandle(handle);
    }

    /// <summary>
    /// Replaces the reported size of the native object.
    /// </summary>
    public void UpdateEstimatedSize(long estimatedSize)
    {
        _gcPressure?.Release();
        _gcPressure = null;
        if (estimatedSize > 0)
        {
            _gcPressure = new SafeMILHandleMemoryPressure(estimatedSize);
            _gcPressure.AddRef();
        }
    }

    /// <summary>
    /// Shares the pressure of another handle to the same native object instead of reporting it
    /// twice.
    /// </summary>
    public void CopyMemoryPressure(SafeMILHandle original)
    {
        _gcPressure?.Release();
        _gcPressure = original._gcPressure;
        _gcPressure?.AddRef();
    }

    protected override bool ReleaseHandle()
    {
        _gcPressure?.Release();
        _gcPressure = null;
        Marshal.Release(handle);
        return true;
    }
}
