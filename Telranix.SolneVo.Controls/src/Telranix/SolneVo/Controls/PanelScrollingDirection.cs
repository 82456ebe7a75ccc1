/*
 * Panel scrolling direction: None is 0, Forward is 1 and Backward is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum PanelScrollingDirection
    {
        None = 0,
        Forward = 1,
        Backward = 2,
    }
}
