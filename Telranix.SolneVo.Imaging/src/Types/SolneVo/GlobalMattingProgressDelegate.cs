namespace SolneVo.Imaging
{
    /// <summary>
    /// Progress callback of <see cref="MyFasterGlobalMatting"/>; a non-zero return asks it to stop.
    /// </summary>
    public delegate int GlobalMattingProgressDelegate(GlobalMattingProgress stage, int iterations, int expected, float time);
}
