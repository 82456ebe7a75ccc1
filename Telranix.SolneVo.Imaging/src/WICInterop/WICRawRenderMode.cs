/*
 * Render quality levels 1 to 3 from draft to best; 0 names no member.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICRawRenderMode : uint
    {
        WICRawRenderModeDraft = 0x00000001,
        WICRawRenderModeNormal = 0x00000002,
        WICRawRenderModeBestQuality = 0x00000003
    }
}
