/*
 * Signature for handlers of BitmapImagePreProcessingEventArgs events.
 */
namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public delegate void BitmapImagePreProcessingEventHandler(object sender, BitmapImagePreProcessingEventArgs e);
}
