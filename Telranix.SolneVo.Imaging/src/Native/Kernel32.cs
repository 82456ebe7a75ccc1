using System;
using System.Runtime.InteropServices;
using Telranix.SolneVo.Imaging.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory;

/// <summary>
/// kernel32 values and calls used by MemoryMappedFile.
/// </summary>
internal static class Kernel32
{
    /// <summary>
    /// This is -1, the Win32 INVALID_HANDLE_VALUE.
    /// </summary>
    internal static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

    /// <summary>
    /// SetLastError lets a failed call's code be read with Marshal.GetLastWin32Error.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern SafeFileMapViewHandle MapViewOfFile(SafeFileMappingHandle fileMapping, FileMapAccess desiredAccess, uint fileOffsetHigh, uint fileOffsetLow, UIntPtr numberOfBytesToMap);
}
