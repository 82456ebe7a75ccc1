/*
 * Lists the inpaint kernel choices: Gaussian or box, each in 3x3, 5x5 or 7x7 size.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models.Inpaint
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
