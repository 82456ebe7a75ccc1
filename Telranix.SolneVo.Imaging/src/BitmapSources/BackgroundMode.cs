namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// What a composition puts behind the cut-out foreground.
    /// </summary>
    public enum BackgroundMode
    {
        SolidColor,
        Transparent,
        Blur,
        Image,
        Solid = SolidColor,
    }
}
