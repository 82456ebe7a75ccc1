/*
 * Signature for handlers of BitmapImageFormatAndColorConvertionEventArgs events.
 */
namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public delegate void BitmapImageFormatAndColorConvertionEventHandler(object sender, BitmapImageFormatAndColorConvertionEventArgs e);
}
