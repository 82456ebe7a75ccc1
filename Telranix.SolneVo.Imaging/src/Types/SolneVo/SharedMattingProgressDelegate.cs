namespace SolneVo.Imaging
{
    /// <summary>
    /// Progress callback of <see cref="SharedMatting"/>; a non-zero return asks it to stop.
    /// </summary>
    public delegate int SharedMattingProgressDelegate(SharedMattingProgress stage, int iterations, int expected, float time);
}
