namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Seamless clone kinds, numbered as <see cref="Telranix.SolneVo.Imaging.OpenCV.SeamlessCloneFlags"/>.
    /// </summary>
    public enum CloneMode
    {
        NormalClone = 1,
        MixedClone = 2,
        MonochromeTransfer = 3,
    }
}
