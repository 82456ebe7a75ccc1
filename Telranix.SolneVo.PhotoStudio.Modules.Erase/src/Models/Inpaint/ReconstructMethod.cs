namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
{
    /// <summary>
    /// The inpating reconstruction method
    /// </summary>
    public enum ReconstructMethod
    {
        /// <summary>
        /// Not specified
        /// </summary>
        Default,

        /// <summary>
        /// Mathematical mean
        /// </summary>
        Mean,

        /// <summary>
        /// Weigthed mean
        /// </summary>
        WeightedMean,

        /// <summary>
        /// Statistical mean shift
        /// </summary>
        MeanShift,

        /// <summary>
        /// Use votes to compute contribution
        /// </summary>
        Histo,

        /// <summary>
        /// Choose the best path only
        /// </summary>
        BestPatch
    }
}
