namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Holds the service that reads the keyboard state straight from the OS.
    /// </summary>
    internal static class StaAccessHelper
    {
        public static IStaAccessService StaAccessService { get; set; } = new App.Metadata.StaAccessService2();
    }
}
