/*
 * Chooses a fill made of a solid color, a linear gradient or a radial gradient.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public enum ImageColorType
{
    SolidColor,
    LinearGradient,
    RadialGradient
}
