/*
 * Read and write are separate bits; OR them together (value 3) to lock for both.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Flags]
    public enum WICBitmapLockFlags : uint
    {
        WICBitmapLockRead = 0x00000001,
        WICBitmapLockWrite = 0x00000002
    }
}
