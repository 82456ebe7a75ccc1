namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Resampling kernel used by <see cref="MaximizedBitmap"/>.
    /// </summary>
    public enum ResizeMethod
    {
        Box,
        Triangle,
        Lanczos,
        Robidoux,
        RobidouxSharp,
        RobidouxSoft,
        SolneVo
    }
}
