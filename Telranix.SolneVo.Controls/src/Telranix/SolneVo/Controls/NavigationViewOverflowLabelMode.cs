/*
 * Overflow label choice: MoreLabel is 0 and NoLabel is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum NavigationViewOverflowLabelMode
    {
        MoreLabel = 0,
        NoLabel = 1,
    }
}
