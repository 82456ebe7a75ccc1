namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg
{
    /// <summary>
    /// View names the older background view models navigate the colour region to; they name the
    /// same views as ViewNames.
    /// </summary>
    internal static class RegionNames
    {
        public const string SolidColorView = "RemoveBg_BackgroundColorView";
        public const string LinearGradientView = "RemoveBg_BackgroundLinearGradientView";
        public const string RadialGradientView = "RemoveBg_BackgroundRadialGradientView";
    }
}
