/*
 * Rotation support levels 0 to 3; 0 means none, and FullySupported (3) is the highest.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICRawRotationCapabilities : uint
    {
        WICRawRotationCapabilityNotSupported = 0x00000000,
        WICRawRotationCapabilityGetSupported = 0x00000001,
        WICRawRotationCapabilityNinetyDegreesSupported = 0x00000002,
        WICRawRotationCapabilityFullySupported = 0x00000003
    }
}
