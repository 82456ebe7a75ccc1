/*
 * Flash states whose values are built from bits. Bit 0x01 is set in every name that starts with
 * Flash. Bits 0x04 and 0x06 encode no return light or return light, 0x08 means compulsory, 0x18
 * means auto, 0x20 means no flash function, and 0x40 means red-eye. For example,
 * FlashAutoRedEyeReturnLight 0x5F = 0x40 | 0x18 | 0x06 | 0x01.
 */
namespace System.Windows.Media.Imaging
{
    public enum PhotoFlash
    {
        NoFlash = 0x0000,
        Flash = 0x0001,
        FlashNoReturnLight = 0x0005,
        FlashReturnLight = 0x0007,
        FlashCompulsory = 0x0009,
        FlashCompulsoryNoReturnLight = 0x000D,
        FlashCompulsoryReturnLight = 0x000F,
        NoFlashCompulsory = 0x0010,
        NoFlashAuto = 0x0018,
        FlashAuto = 0x0019,
        FlashAutoNoReturnLight = 0x001D,
        FlashAutoReturnLight = 0x001F,
        NoFlashFunction = 0x0020,
        FlashRedEye = 0x0041,
        FlashRedEyeNoReturnLight = 0x0045,
        FlashRedEyeReturnLight = 0x0047,
        FlashCompulsoryRedEye = 0x0049,
        FlashCompulsoryRedEyeNoReturnLight = 0x004D,
        FlashCompulsoryRedEyeReturnLight = 0x004F,
        FlashAutoRedEye = 0x0059,
        FlashAutoRedEyeNoReturnLight = 0x005D,
        FlashAutoRedEyeReturnLight = 0x005F
    }
}
