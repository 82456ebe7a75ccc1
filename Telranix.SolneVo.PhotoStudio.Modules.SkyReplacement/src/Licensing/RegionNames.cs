namespace Licensing
{
    /// <summary>
    /// Provides the site region names used in SolneVo designer.
    /// </summary>
    static class RegionNames
    {
        /// <summary>
        /// Represents the content view open above the top tabs.
        /// </summary>
        public const string TopTabsContentRegion = "SkyReplacement_TopTabsContentRegion";

        /// <summary>
        /// Represents the adjustments content view.
        /// </summary>
        public const string AdjustmentsContentRegion = "SkyReplacement_AdjustmentsContentRegion";
    }
}
