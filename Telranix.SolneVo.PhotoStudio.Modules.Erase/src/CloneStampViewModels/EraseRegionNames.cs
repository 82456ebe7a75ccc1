/*
 * String keys for the erase module's content regions and views; every value carries an "Erase_"
 * prefix, and region keys and view keys sit in two separate classes.
 */
namespace CloneStampViewModels
{
    internal static class EraseRegionNames
    {
        public const string TopTabsContentRegion = "Erase_TopTabsContentRegion";
        public const string ToolsContentRegion = "Erase_ToolsContentRegion";
    }
}
namespace CloneStampViewModels
{
    internal static class EraseViewNames
    {
        public const string AutoAiView = "Erase_AutoAiView";
        public const string ToolsView = "Erase_ToolsView";
        public const string CloneView = "Erase_CloneView";
        public const string PatchView = "Erase_PatchView";
    }
}
