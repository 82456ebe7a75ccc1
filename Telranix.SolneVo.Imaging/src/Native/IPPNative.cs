using System;

namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Memory calls of the native image library used by SafeIPPHandle.
/// </summary>
internal static class IPPNative
{
    /// <summary>
    /// Frees memory the native image library allocated.
    /// </summary>
    internal static bool ippFree(IntPtr ptr)
    {
        IPP.Free(ptr);
        return true;
    }
}
