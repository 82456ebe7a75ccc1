using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WIC8BIMIPTCProperties : uint
    {
        /// <summary>
        /// Numbering starts at 1. The second member takes 2 implicitly.
        /// </summary>
        WIC8BIMIPTCPString = 0x00000001,
        WIC8BIMIPTCEmbeddedIPTC
    }
}
