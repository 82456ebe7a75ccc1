/*
 * Six kernel choices, pairing Gaussian and Box with sizes three, five and seven.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public enum InpaintKernel
    {
        Gaussian3x3,
        Gaussian5x5,
        Gaussian7x7,
        Box3x3,
        Box5x5,
        Box7x7
    }
}
