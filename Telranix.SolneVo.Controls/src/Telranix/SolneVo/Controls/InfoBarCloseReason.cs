/*
 * Gives the reason an info bar closed: CloseButton is 0 and Programmatic is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum InfoBarCloseReason
    {
        CloseButton = 0,

        Programmatic = 1
    }
}
