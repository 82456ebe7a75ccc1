/*
 * PNG filter choices numbered 0 to 6: Unspecified is 0, the five filters None through Paeth are 1
 * to 5, and Adaptive is 6.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICPngFilterOption : uint
    {
        WICPngFilterUnspecified = 0x00000000,
        WICPngFilterNone = 0x00000001,
        WICPngFilterSub = 0x00000002,
        WICPngFilterUp = 0x00000003,
        WICPngFilterAverage = 0x00000004,
        WICPngFilterPaeth = 0x00000005,
        WICPngFilterAdaptive = 0x00000006,
    }
}
