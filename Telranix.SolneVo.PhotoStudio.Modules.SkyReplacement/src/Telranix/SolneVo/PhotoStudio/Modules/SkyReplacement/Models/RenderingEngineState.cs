/*
 * Nine states take values 0 to 8 by declaration order, so inserting one shifts every later value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models;

public enum RenderingEngineState
{
    NotLoaded,
    ThumbnailLoading,
    ThumbnailLoaded,
    ImageLoading,
    ImageLoaded,
    ImageFinalizing,
    Ready,
    Faulted,
    Canceled
}
