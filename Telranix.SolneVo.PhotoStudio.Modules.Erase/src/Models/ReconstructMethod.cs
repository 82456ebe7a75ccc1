/*
 * Six reconstruct method choices; Default is zero and is the default-initialized value.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public enum ReconstructMethod
    {
        Default,
        Mean,
        WeightedMean,
        MeanShift,
        Histo,
        BestPatch
    }
}
