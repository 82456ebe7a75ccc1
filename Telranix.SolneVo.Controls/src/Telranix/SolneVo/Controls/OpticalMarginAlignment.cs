/*
 * Margin alignment is either None, which is 0, or TrimSideBearings, which is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum OpticalMarginAlignment
    {
        None = 0,
        TrimSideBearings = 1
    }
}
