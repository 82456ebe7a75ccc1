namespace Telranix.SolneVo.Imaging.BitmapSources
{
    /// <summary>
    /// Redness measure used to find the red part of an eye.
    /// </summary>
    public enum RedEyeAlgo
    {
        Redness,
        Threshold,
        ReddishPR1,
        ReddishPR2,
        ReddishPR1xPR2,
    }
}
