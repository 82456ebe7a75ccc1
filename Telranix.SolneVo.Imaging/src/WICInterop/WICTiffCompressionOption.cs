/*
 * TIFF compression choices numbered implicitly from DontCare at 0 to LZWHDifferencing at 7, so
 * inserting a member would shift every later value.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICTiffCompressionOption : uint
    {
        WICTiffCompressionDontCare = 0,
        WICTiffCompressionNone,
        WICTiffCompressionCCITT3,
        WICTiffCompressionCCITT4,
        WICTiffCompressionLZW,
        WICTiffCompressionRLE,
        WICTiffCompressionZIP,
        WICTiffCompressionLZWHDifferencing
    }
}
