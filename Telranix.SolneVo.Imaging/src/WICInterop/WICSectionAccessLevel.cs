/*
 * Read is 0x1 and ReadWrite is 0x3, which sets the read bit plus 0x2.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICSectionAccessLevel : uint
    {
        WICSectionAccessLevelRead = 0x00000001,
        WICSectionAccessLevelReadWrite = 0x00000003
    }
}
