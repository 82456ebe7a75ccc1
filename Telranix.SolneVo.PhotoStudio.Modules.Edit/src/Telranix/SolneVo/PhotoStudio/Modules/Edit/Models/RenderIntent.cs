/*
 * Names what a render is for, from Thumbnail to Crop; Thumbnail is the default value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;

public enum RenderIntent
{
    Thumbnail,
    Preview,
    FullSize,
    Export,
    Crop
};
