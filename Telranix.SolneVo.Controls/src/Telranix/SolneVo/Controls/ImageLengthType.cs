/*
 * Nine ways to express an image length, from None to Scale, numbered 0 through 8 by default.
 */
namespace Telranix.SolneVo.Controls
{
    public enum ImageLengthType
    {
        None,
        WidthAndHeight,
        Dimensions,
        Width,
        Height,
        LongEdge,
        ShortEdge,
        Megapixels,
        Scale
    }
}
