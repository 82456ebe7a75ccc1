/*
 * Slider placement for the number box: Hidden is 0 and Left is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NumberBoxSliderPlacementMode
    {
        Hidden = 0,

        Left = 1
    }
}
