namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Colour mode stored in the PSD file header.
    /// </summary>
    public enum PsdColorMode
    {
        Bitmap = 0,
        Grayscale = 1,
        Indexed = 2,
        RGB = 3,
        CMYK = 4,
        Unused1 = 5,
        Unused2 = 6,
        Multichannel = 7,
        Duotone = 8,
        Lab = 9
    }
}
