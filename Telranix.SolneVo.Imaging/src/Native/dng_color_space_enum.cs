namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Final colour space of the DNG converter, as the number after its -cs option.
/// </summary>
public enum dng_color_space_enum
{
    sRGB = 1,
    AdobeRGB = 2,
    ProPhotoRGB = 3,
    ColorMatchRGB = 4,
    GrayGamma18 = 5,
    GrayGamma22 = 6,
}
