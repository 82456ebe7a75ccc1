/*
 * Resolution-info property identifiers numbered 1 to 7 in an unsigned 32-bit enum, so the value 0
 * names no member.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WIC8BIMResolutionInfoProperties : uint
    {
        WIC8BIMResolutionInfoPString = 1,
        WIC8BIMResolutionInfoHResolution = 2,
        WIC8BIMResolutionInfoHResolutionUnit = 3,
        WIC8BIMResolutionInfoWidthUnit = 4,
        WIC8BIMResolutionInfoVResolution = 5,
        WIC8BIMResolutionInfoVResolutionUnit = 6,
        WIC8BIMResolutionInfoHeightUnit = 7
    }
}
