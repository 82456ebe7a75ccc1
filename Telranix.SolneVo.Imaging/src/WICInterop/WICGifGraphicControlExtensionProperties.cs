/*
 * Property ids are numbered implicitly from 1, Disposal 1 through TransparentColorIndex 5, with
 * Max following at 6.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICGifGraphicControlExtensionProperties : uint
    {
        WICGifGraphicControlExtensionDisposal = 0x00000001,
        WICGifGraphicControlExtensionUserInputFlag,
        WICGifGraphicControlExtensionTransparencyFlag,
        WICGifGraphicControlExtensionDelay,
        WICGifGraphicControlExtensionTransparentColorIndex,
        WICGifGraphicControlExtensionMax
    }
}
