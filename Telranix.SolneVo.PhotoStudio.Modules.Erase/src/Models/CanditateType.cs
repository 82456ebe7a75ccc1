/*
 * Candidate choice with three members; DontCare is zero, so default-initialized values take it.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public enum CanditateType
    {
        DontCare,
        CenterUnoccluded,
        FullyUnoccluded
    }
}
