/*
 * Handler type for shared matting progress, called with sender and event arguments.
 */
namespace Telranix.SolneVo.Imaging
{
    public delegate void SharedMattingProgressEventHandler(object sender, SharedMattingProgressEventArgs e);
}
