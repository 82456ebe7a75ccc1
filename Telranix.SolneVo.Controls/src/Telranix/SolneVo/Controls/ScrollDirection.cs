/*
 * Axis choice: Horizontal is 0 and Vertical is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum ScrollDirection
    {
        Horizontal = 0,
        Vertical = 1
    }
}
