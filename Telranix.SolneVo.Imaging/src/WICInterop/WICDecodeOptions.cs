/*
 * Metadata caching mode for decoding; on-demand is 0 and is therefore the default.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICDecodeOptions : uint
    {
        WICDecodeMetadataCacheOnDemand = 0x00000000,
        WICDecodeMetadataCacheOnLoad = 0x00000001
    }
}
