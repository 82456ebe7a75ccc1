/*
 * Each order is one distinct bit; ChannelOrderMask 0x1E000 is the OR of all four, so value & mask
 * isolates the order.
 */
namespace System.Windows.Media
{
    public enum ChannelOrder
    {
        ChannelOrderBGR = 0x00004000,
        ChannelOrderBGRA = 0x00010000,
        ChannelOrderMask = 0x0001e000,
        ChannelOrderRGB = 0x00002000,
        ChannelOrderRGBA = 0x00008000,
        Undefined = 0
    }


}
