namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// How a texture is blended over the image. The value is handed to the native blend routine
    /// as its mode number; the modes follow the order of <see cref="Telranix.SolneVo.Imaging.Helpers.BlendMode"/>,
    /// with a plain alpha blend first.
    /// </summary>
    public enum TextureBlendMode
    {
        AlphaBlend,
        Multiply,
        Screen,
        Overlay,
        HardLight,
        SoftLight,
        Darken,
        Lighten,
        ColorDodge,
        Color,
        ColorBurn,
        LinearDodge,
        LinearLight,
        LinearBurn,
        PinLight,
        VividLight,
        Luminosity,
        Difference,
        Exclusion,
    }
}
