/*
 * Holds the fixed names under which the background-removal screens place and look up their regions
 * and views; every value carries the RemoveBg_ prefix.
 */
namespace RemoveBgViewModels
{
    /// <summary>
    /// Region names are compile-time constants, grouped by the comments below into the top tab
    /// strip, the top-level content panes and a sub-tab pane.
    /// </summary>
    internal static class ContentRegions
    {
        // top region
        public const string TopTabsContentRegion = "RemoveBg_TopTabsContentRegion";

        // top regions
        public const string AdjustmentsContentRegion = "RemoveBg_AdjustmentsContentRegion";
        public const string AdjustmentsBackgroundContentRegion = "RemoveBg_AdjustmentsBackgroundContentRegion";
        public const string AutoAiContentRegion = "RemoveBg_AutoAiContentRegion";

        // sub tabs regions
        public const string AdjustmentsBackgroundColorRegion = "RemoveBg_AdjustmentsBackgroundColorRegion";
    }

    /// <summary>
    /// View names are static fields rather than constants, so callers read the current value at run
    /// time and any code may reassign them.
    /// </summary>
    internal static class ViewNames
    {
        public static string AutoAiView = "RemoveBg_AutoAiView";
        public static string AdjustmentsView = "RemoveBg_AdjustmentsView";

        public static string ImagesView = "RemoveBg_ImagesView";
        public static string ColorView = "RemoveBg_ColorView";
        public static string BlurView = "RemoveBg_BlurView";

        public static string BackgroundView = "RemoveBg_BackgroundView";

        public static string BackgroundByImageView = "RemoveBg_BackgroundByImageView";
        public static string BackgroundByColorView = "RemoveBg_BackgroundByColorView";
        public static string BackgroundByBlurView = "RemoveBg_BackgroundByBlurView";
        
        public static string EdgeView = "RemoveBg_EdgeView";
        public static string SelectionView = "RemoveBg_SelectionView";

        public static string BackgroundColorView = "RemoveBg_BackgroundColorView";
        public static string BackgroundLinearGradientView = "RemoveBg_BackgroundLinearGradientView";
        public static string BackgroundRadialGradientView = "RemoveBg_BackgroundRadialGradientView";
    }
}
