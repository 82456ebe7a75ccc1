/*
 * Sharpening choices; the members take implicit values 0 to 3 in declaration order.
 */
namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public enum SharpenMethod
    {
        UnsharpMask,
        UnsharpMask2,
        UnsharpMask6,
        FastLLF,
    }
}
