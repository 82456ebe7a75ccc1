namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Pixel values of an 8-bit trimap.
    /// </summary>
    public enum ImageTrimapColorEncoding : byte
    {
        Background = 0,
        Unknown = 128,
        Foreground = 255
    }
}
