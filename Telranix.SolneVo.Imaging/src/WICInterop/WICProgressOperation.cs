/*
 * Operations use the low 16 bits; All is 0xFFFF, which sets every low bit.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICProgressOperation : uint
    {
        WICProgressOperationCopyPixels = 0x00000001,
        WICProgressOperationWritePixels = 0x00000002,
        WICProgressOperationAll = 0x0000ffff
    }
}
