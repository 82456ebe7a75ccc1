/*
 * Nine engine states in declared order; NotLoaded is zero, so a default-initialized field reads
 * NotLoaded until it is set.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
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
}
