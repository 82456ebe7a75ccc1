/*
 * Rendering engine states from NotLoaded to Ready, plus Faulted and Canceled; default is
 * NotLoaded.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Models;

public enum RenderingEngineState
{
    NotLoaded,
    ThumbnailLoading,
    ThumbnailLoaded,
    ImageLoading,
    ImageLoaded,
    ImageFinalizing,
    AutoExposure,
    Ready,
    Faulted,
    Canceled
}
