/*
 * Holds the navigation names of the photomontage tab views and the names of the two regions they
 * are shown in. PhotomontageModule registers each tab view under its ViewNames value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage
{
    /// <summary>
    /// Photomontage view toolbar
    /// </summary>
    internal static class ViewNames
    {
        public static string TemplatesAiView = "TemplatesAiView";
        public static string MoreItemsView = "MoreItemsView";
        public static string TextView = "TextView";
        public static string ImagesView = "ImagesView";
        public static string GraphicsView = "GraphicsView";
    }

    /// <summary>
    /// Photomontage view toolbar
    /// </summary>
    internal static class PaneModel
    {
        public static string TopTabsContentRegion = "TopTabsContentRegion";
        public static string MoreItemsContentRegion = "MoreItemsContentRegion";
    }
}
