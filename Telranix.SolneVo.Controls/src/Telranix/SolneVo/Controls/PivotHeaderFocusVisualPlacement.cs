/*
 * Focus visual placement: ItemHeaders is 0 and SelectedItemHeader is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum PivotHeaderFocusVisualPlacement
    {
        ItemHeaders = 0,
        SelectedItemHeader = 1
    }
}
