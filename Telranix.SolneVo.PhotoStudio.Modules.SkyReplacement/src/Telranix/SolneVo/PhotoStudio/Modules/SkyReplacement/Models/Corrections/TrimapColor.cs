/*
 * Defines three labels, Background, Foreground and Unknown, implicitly numbered 0, 1 and 2.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.SkyReplacement.Models.Corrections;

public enum TrimapColor
{
    Background,
    Foreground,
    Unknown
}
