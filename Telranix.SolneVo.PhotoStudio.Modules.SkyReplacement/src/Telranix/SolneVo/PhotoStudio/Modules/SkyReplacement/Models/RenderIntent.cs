/*
 * Gives five intents explicit values 0 to 4, so any cast integer maps by these numbers.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

public enum RenderIntent
{
    Thumbnail = 0,
    Preview = 1,
    FullSize = 2,
    Export = 3,
    Crop = 4
}
