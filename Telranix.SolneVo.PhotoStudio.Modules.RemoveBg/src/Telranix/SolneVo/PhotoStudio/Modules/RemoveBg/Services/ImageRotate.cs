/*
 * Rotation choices of none, 90, 180 or 270 degrees, with values 0 through 3.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public enum ImageRotate
{
    None,
    Rotate90,
    Rotate180,
    Rotate270
}
