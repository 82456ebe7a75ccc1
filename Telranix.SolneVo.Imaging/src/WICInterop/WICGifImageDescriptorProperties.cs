/*
 * Ids start at 1 and count up implicitly, Left 1 through LocalColorTableSize 8, then Max at 9, so
 * member order fixes each id.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICGifImageDescriptorProperties : uint
    {
        WICGifImageDescriptorLeft = 0x00000001,
        WICGifImageDescriptorTop,
        WICGifImageDescriptorWidth,
        WICGifImageDescriptorHeight,
        WICGifImageDescriptorLocalColorTableFlag,
        WICGifImageDescriptorInterlaceFlag,
        WICGifImageDescriptorSortFlag,
        WICGifImageDescriptorLocalColorTableSize,
        WICGifImageDescriptorMax
    }
}
