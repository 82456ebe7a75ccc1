/*
 * Three randomize choices; Auto is zero, so default-initialized fields select it.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Erase.Models
{
    public enum NnfRandomizeType
    {
        Auto,
        Retry,
        List
    }
}
