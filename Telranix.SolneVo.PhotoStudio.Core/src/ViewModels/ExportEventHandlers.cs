/*
 * Delegate signatures for the start, progress and completion events of an export, each with its
 * own event-args type.
 */
namespace Telranix.SolneVo.PhotoStudio.Core.ViewModels
{
    public delegate void ExportStartedEventHandler(object sender, ExportStartedEventArgs e);

    public delegate void ExportProgressEventHandler(object sender, ExportProgressEventArgs e);

    public delegate void ExportCompletedEventHandler(object sender, ExportCompletedEventArgs e);
}
