/*
 * Progress stages whose underlying values rise from Started at 0 and PhaseOneLoading at 1 to Ended
 * at 100, so casting to int gives an increasing number, e.g. PhaseTwoExecuted gives 96.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public enum ObjectDetectionProgress
    {
        Started,
        PhaseOneLoading,
        PhaseOneLoaded = 12,
        PhaseOneExecuting = 13,
        PhaseOneExecuted = 48,
        PhaseTwoLoaded = 54,
        PhaseTwoExecuting = 55,
        PhaseTwoExecuted = 96,
        PhaseTwoInterpolated = 99,
        Ended = 100
    }
}
