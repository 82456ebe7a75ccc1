/*
 * Labels a trimap region as background, foreground or unknown, numbered 0 through 2.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
    public enum TrimapColor
    {
        Background,
        Foreground,
        Unknown
    }
}
