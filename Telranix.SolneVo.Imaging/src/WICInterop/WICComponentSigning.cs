/*
 * Flags with single bits 0x1, 0x2 and 0x4 and the top bit 0x80000000, which needs the unsigned
 * base type.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Flags]
    public enum WICComponentSigning : uint
    {
        WICComponentSigned = 0x00000001,
        WICComponentUnsigned = 0x00000002,
        WICComponentSafe = 0x00000004,
        WICComponentDisabled = 0x80000000
    }
}
