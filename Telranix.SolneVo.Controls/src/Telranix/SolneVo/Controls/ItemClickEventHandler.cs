/*
 * Declares the handler delegate for item clicks, taking ItemClickEventArgs.
 */
namespace Telranix.SolneVo.Controls
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);
}
