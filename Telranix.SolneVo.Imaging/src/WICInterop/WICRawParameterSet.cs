/*
 * Parameter sets numbered 1 to 3; no member is 0, so a default value names none of them.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICRawParameterSet : uint
    {
        WICAsShotParameterSet = 0x00000001,
        WICUserAdjustedParameterSet = 0x00000002,
        WICAutoAdjustedParameterSet = 0x00000003
    }
}
