namespace SolneVo.Imaging
{
    /// <summary>
    /// Progress callback of <see cref="RawProcessor"/>: the LibRaw stage, the iteration and the
    /// expected count. A non-zero return cancels the processing.
    /// </summary>
    public delegate int ProgressDelegate(int action, int progress, int error);
}
