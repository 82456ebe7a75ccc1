using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WIC8BIMIPTCProperties : uint
    {
        /// <summary>
        /// Numbering starts at 0. The second member takes 1 implicitly.
        /// </summary>
        WIC8BIMIPTCPString = 0x00000000,
        WIC8BIMIPTCEmbeddedIPTC
    }
}
