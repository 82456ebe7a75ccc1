namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Pixel value a parametric mask looks up in its table.
    /// </summary>
    public enum ParametricMaskInput
    {
        Luminosity,
    }
}
