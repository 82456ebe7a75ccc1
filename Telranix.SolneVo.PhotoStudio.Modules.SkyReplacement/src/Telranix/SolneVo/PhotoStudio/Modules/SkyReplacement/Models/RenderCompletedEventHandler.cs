namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models
{
    /// <summary>
    /// Handles the RenderingEngine's RenderCompleted event.
    /// </summary>
    public delegate void RenderCompletedEventHandler(object sender, RenderCompletedEventArgs e);
}
