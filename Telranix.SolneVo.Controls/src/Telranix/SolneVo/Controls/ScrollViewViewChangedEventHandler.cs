/*
 * Declares the handler signature for ScrollView view-change events, with
 * ScrollViewViewChangedEventArgs.
 */
namespace Telranix.SolneVo.Controls
{
    public delegate void ScrollViewViewChangedEventHandler(object sender, ScrollViewViewChangedEventArgs e);
}
