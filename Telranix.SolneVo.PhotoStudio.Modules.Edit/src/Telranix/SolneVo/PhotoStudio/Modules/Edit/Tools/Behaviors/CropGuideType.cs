/*
 * Crop guide kinds: None, Thirds or Grid; default(CropGuideType) is None.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Tools.Behaviors;

public enum CropGuideType
{
    None,
    Thirds,
    Grid
}
