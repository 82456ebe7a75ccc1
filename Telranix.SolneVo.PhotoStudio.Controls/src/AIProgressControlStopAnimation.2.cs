/*
 * Enumerates four choices for how the progress control's stop animation ends.
 */
namespace Telranix.SolneVo.PhotoStudio.Controls;

public enum AIProgressControlStopAnimation
{
    StopEmitting,
    ZeroSize,
    FadeOut,
    Explode
}
