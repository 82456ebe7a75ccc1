/*
 * Property ids start at 1, so Data is 2 and Max, which follows the last id, is 3.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICGifApplicationExtensionProperties : uint
    {
        WICGifApplicationExtensionApplication = 0x00000001,
        WICGifApplciationExtensionData,
        WICGifApplciationExtensionMax
    }
}
