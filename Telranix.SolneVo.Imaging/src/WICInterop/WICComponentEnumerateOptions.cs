/*
 * Enumeration options; Disabled uses the top bit 0x80000000, which fits only because the enum is
 * based on unsigned 32-bit integers.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICComponentEnumerateOptions : uint
    {
        WICComponentEnumerateDefault = 0x00000000,
        WICComponentEnumerateRefresh = 0x00000001,
        WICComponentEnumerateUnsigned = 0x40000000,
        WICComponentEnumerateDisabled = 0x80000000
    }
}
