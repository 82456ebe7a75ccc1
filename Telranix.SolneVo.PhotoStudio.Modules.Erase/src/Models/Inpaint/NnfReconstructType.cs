namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
{
    /// <summary>
    /// Reconstruction type
    /// </summary>
    public enum NnfReconstructType
    {
        /// <summary>
        /// Reconstrcut using mathematical mean
        /// </summary>
        Mean,

        /// <summary>
        /// Reconstruct using mean shift
        /// </summary>
        MeanShift,

        /// <summary>
        /// Reconstruct using the max
        /// </summary>
        Max,

        /// <summary>
        /// Reconstruct using the median
        /// </summary>
        Median,

        /// <summary>
        /// Weighted mean
        /// </summary>
        WeightedMean,

        /// <summary>
        /// Weighted median
        /// </summary>
        WeightedMedian
    }
}
