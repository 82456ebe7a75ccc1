namespace EditViewModels
{
    /// <summary>
    /// Every name for defining a region
    /// </summary>
    internal static class RegionNames
    {
        /// <summary>
        /// Top tabs content region "Edit_TopTabsContentRegion".
        /// </summary>
        public const string TopTabsContentRegion = "Edit_TopTabsContentRegion";
        /// <summary>
        /// Tools content region "Edit_ToolsContentRegion".
        /// </summary>
        public const string ToolsContentRegion = "Edit_ToolsContentRegion";
        /// <summary>
        /// Graduated blur tool content region "Edit_ToolsEffectGraduatedBlurContent".
        /// </summary>
        public const string ToolsEffectGraduatedBlurContent = "Edit_ToolsEffectGraduatedBlurContent";
    }

    /// <summary>
    /// Every view name in Edit module
    /// </summary>
    internal static class ViewNames
    {
        /// <summary>
        /// CorrectionView "Edit_CorrectionView".
        /// </summary>
        public const string CorrectionView = "Edit_CorrectionView";
        /// <summary>
        /// EffectView "Edit_EffectView".
        /// </summary>
        public const string EffectView = "Edit_EffectView";
        /// <summary>
        /// CreativeView "Edit_CreativeView".
        /// </summary>
        public const string CreativeView = "Edit_CreativeView";
    }
}
