namespace SolneVo.Mathematics
{
    /// <summary>
    /// How PyramidHelper halves odd sizes: Up takes the ceiling (5 to 3), Down the floor (5 to 2).
    /// </summary>
    public enum PyramidRoundingMode
    {
        Up,
        Down
    }

    /// <summary>
    /// When PyramidHelper stops adding levels: Min once either side is 1, MinOrMax once both are
    /// 1, Custom once both are at most the custom value.
    /// </summary>
    public enum PyramidStopCondition
    {
        Min,
        MinOrMax,
        Custom
    }
}
