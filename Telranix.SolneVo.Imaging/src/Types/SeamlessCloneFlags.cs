namespace Telranix.SolneVo.Imaging.OpenCV
{
    /// <summary>
    /// Modes of OpenCV's seamlessClone (cv::NORMAL_CLONE, MIXED_CLONE, MONOCHROME_TRANSFER).
    /// </summary>
    public enum SeamlessCloneFlags
    {
        NormalClone = 1,
        MixedClone = 2,
        MonochromeTransfer = 3
    }
}
