/*
 * Six reconstruct choices; Mean is zero and therefore the default value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public enum NnfReconstructType
    {
        Mean,
        MeanShift,
        Max,
        Median,
        WeightedMean,
        WeightedMedian
    }
}
