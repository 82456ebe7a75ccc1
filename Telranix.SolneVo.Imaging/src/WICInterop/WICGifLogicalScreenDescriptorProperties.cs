/*
 * Logical screen descriptor property ids. They are numbered implicitly from Signature at 1 through
 * PixelAspectRatio at 9, with Max at 10, so inserting or moving a member would shift every later
 * id sent to native code.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICGifLogicalScreenDescriptorProperties : uint
    {
        WICGifLogicalScreenSignature = 0x00000001,
        WICGifLogicalScreenDescriptorWidth,
        WICGifLogicalScreenDescriptorHeight,
        WICGifLogicalScreenDescriptorGlobalColorTableFlag,
        WICGifLogicalScreenDescriptorColorResolution,
        WICGifLogicalScreenDescriptorSortFlag,
        WICGifLogicalScreenDescriptorGlobalColorTableSize,
        WICGifLogicalScreenDescriptorBackgroundColorIndex,
        WICGifLogicalScreenDescriptorPixelAspectRatio,
        WICGifLogicalScreenDescriptorMax
    }
}
