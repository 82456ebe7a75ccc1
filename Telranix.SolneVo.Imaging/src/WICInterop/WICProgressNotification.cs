/*
 * Notification kinds use the high 16 bits, 0x10000 to 0x40000, and All sets every high bit;
 * WICProgressOperation values sit in the low bits.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICProgressNotification : uint
    {
        WICProgressNotificationBegin = 0x00010000,
        WICProgressNotificationEnd = 0x00020000,
        WICProgressNotificationFrequent = 0x00040000,
        WICProgressNotificationAll = 0xFFFF0000
    }
}
