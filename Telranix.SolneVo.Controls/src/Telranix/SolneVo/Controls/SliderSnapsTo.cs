/*
 * Snap target: StepValues is 0 and Ticks is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum SliderSnapsTo
    {
        StepValues = 0,
        Ticks = 1
    }
}
