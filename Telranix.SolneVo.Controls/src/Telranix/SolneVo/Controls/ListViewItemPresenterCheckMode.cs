/*
 * Check presentation for list items: Inline is 0 and Overlay is 1.
 */
namespace Telranix.SolneVo.Controls
{
    public enum ListViewItemPresenterCheckMode
    {
        Inline = 0,
        Overlay = 1
    }
}
