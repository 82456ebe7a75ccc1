namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Compression of the PSD image data section.
    /// </summary>
    public enum PsdCompressionMethod
    {
        Raw = 0,
        RLE = 1,
        ZipWithoutPrediction = 2,
        ZipWithPrediction = 3
    }
}
