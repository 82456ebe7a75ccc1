/*
 * Pairs each icon of the edit module with an SVG file name through the SvgIconResource attribute
 * on its member, so the file travels with the enum value instead of living in a separate table.
 */
using Telranix.SolneVo.PhotoStudio.Controls.Icons;

namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Icons;

/// <summary>
/// Internal, so only code in this assembly can name these icons.
/// </summary>
internal enum EditModuleSvgIconType
{
    /// <summary>
    /// File names are the member names in lower case with underscores, as Crop16x10 becomes
    /// crop_16x10.svg; a new member needs its own attribute to keep that pairing.
    /// </summary>
    [SvgIconResource("adjustments.svg")]
    Adjustments,
    [SvgIconResource("crop_16x10.svg")]
    Crop16x10,
    [SvgIconResource("crop_16x9.svg")]
    Crop16x9,
    [SvgIconResource("crop_1x1.svg")]
    Crop1x1,
    [SvgIconResource("crop_3x2.svg")]
    Crop3x2,
    [SvgIconResource("crop_4x3.svg")]
    Crop4x3,
    [SvgIconResource("crop_5x4.svg")]
    Crop5x4,
    [SvgIconResource("crop_7x5.svg")]
    Crop7x5,
    [SvgIconResource("crop_custom.svg")]
    CropCustom,
    [SvgIconResource("crop_original.svg")]
    CropOriginal,
    [SvgIconResource("film_grain.svg")]
    FilmGrain,
    [SvgIconResource("filters.svg")]
    Filters,
    [SvgIconResource("frames.svg")]
    Frames,
    [SvgIconResource("graduated_blur.svg")]
    GraduatedBlur,
    [SvgIconResource("luts.svg")]
    Luts,
    [SvgIconResource("noise_reduction.svg")]
    NoiseReduction,
    [SvgIconResource("sharpness.svg")]
    Sharpness,
    [SvgIconResource("textures.svg")]
    Textures,
    [SvgIconResource("vignetting.svg")]
    Vignetting,
}
