/*
 * Header label position: Default is 0, Bottom is 1 and Collapsed is 2.
 */
namespace Telranix.SolneVo.Controls
{
    public enum PivotHeaderLabelPosition
    {
        Default = 0,
        Bottom = 1,
        Collapsed = 2
    }
}
