/*
 * Aspect ratio classes for an image; Landscape is 0 and so the default.
 */
namespace Telranix.SolneVo.Core.Enums
{
    public enum AspectRatioEnum
    {
        Landscape,
        Portrait,
        Panorama,
        Square
    }
}
