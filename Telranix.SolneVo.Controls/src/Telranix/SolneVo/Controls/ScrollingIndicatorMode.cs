/*
 * Indicator kind: None is 0, TouchIndicator is 1 and MouseIndicator is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum ScrollingIndicatorMode
    {
        None = 0,
        TouchIndicator = 1,
        MouseIndicator = 2
    }
}
