/*
 * White-point presets, each a single bit from 0x1 to 0x200, marked as flags so that a set of
 * supported presets fits in one unsigned value.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Flags]
    public enum WICNamedWhitePoint : uint
    {
        WICWhitePointDefault = 0x00000001,
        WICWhitePointDaylight = 0x00000002,
        WICWhitePointCloudy = 0x00000004,
        WICWhitePointShade = 0x00000008,
        WICWhitePointTungsten = 0x00000010,
        WICWhitePointFluorescent = 0x00000020,
        WICWhitePointFlash = 0x00000040,
        WICWhitePointUnderwater = 0x00000080,
        WICWhitePointCustom = 0x00000100,
        WICWhitePointAutoWhiteBalance = 0x00000200,
        /// <summary>
        /// AsShot aliases Default (0x1), so a test for either name matches the same bit.
        /// </summary>
        WICWhitePointAsShot = WICWhitePointDefault,
    }
}
