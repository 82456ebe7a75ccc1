/*
 * Declares the handler signature that receives a sender and progress event arguments.
 */
namespace Telranix.SolneVo.Imaging.BitmapSources
{
    public delegate void FastMultiLevelForegroundEstimationProgressEventHandler(object sender, FastMultiLevelForegroundEstimationProgressEventArgs e);
}
