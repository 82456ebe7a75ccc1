/*
 * Accelerator placement is either Auto, which is 0, or Hidden, which is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum KeyboardAcceleratorPlacementMode
    {
        Auto = 0,
        Hidden = 1
    }
}
