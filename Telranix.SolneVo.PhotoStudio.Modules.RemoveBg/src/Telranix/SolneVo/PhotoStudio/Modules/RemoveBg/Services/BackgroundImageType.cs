/*
 * Tells a predefined background image apart from a user-defined one, with values 0 and 1.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public enum BackgroundImageType
{
    PredefinedImage,
    UserDefinedImage
}
