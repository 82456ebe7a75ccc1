/*
 * Support levels 0 to 2 ordered from none to full, so zero means not supported.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICRawCapabilities : uint
    {
        WICRawCapabilityNotSupported = 0x00000000,
        WICRawCapabilityGetSupported = 0x00000001,
        WICRawCapabilityFullySupported = 0x00000002
    }
}
