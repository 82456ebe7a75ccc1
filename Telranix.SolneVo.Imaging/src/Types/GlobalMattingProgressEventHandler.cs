/*
 * Handler type for global matting progress, called with sender and event arguments.
 */
namespace Telranix.SolneVo.Imaging
{
    public delegate void GlobalMattingProgressEventHandler(object sender, GlobalMattingProgressEventArgs e);
}
