/*
 * Signature for handlers of BitmapImageProgressChangedEventArgs events.
 */
namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public delegate void BitmapImageProgressChangedEventHandler(object sender, BitmapImageProgressChangedEventArgs e);
}
