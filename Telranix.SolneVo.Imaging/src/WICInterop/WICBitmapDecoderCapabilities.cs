/*
 * Flags whose members are single bits from 0x1 to 0x10, so a decoder's capabilities combine with
 * OR. No member is 0, so a value of zero means no capability is set.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [Flags]
    public enum WICBitmapDecoderCapabilities : uint
    {
        WICBitmapDecoderCapabilitySameEncoder = 0x00000001,
        WICBitmapDecoderCapabilityCanDecodeAllImages = 0x00000002,
        WICBitmapDecoderCapabilityCanDecodeSomeImages = 0x00000004,
        WICBitmapDecoderCapabilityCanEnumerateMetadata = 0x00000008,
        WICBitmapDecoderCapabilityCanDecodeThumbnail = 0x00000010
    }
}
