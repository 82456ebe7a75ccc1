namespace SolneVo.Imaging
{
    /// <summary>
    /// Stages reported by shared matting.
    /// </summary>
    public enum SharedMattingProgress
    {
        ExpandKnown,
        Gathering,
        Refinement,
        LocalSmoothing
    }
}
