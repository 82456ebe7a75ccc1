/*
 * Selection levels whose values span the byte range: background is 0, edge is 128 and foreground
 * is 255.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public enum SelectionType
{
    Background = 0,
    Edge = 128, // 0x00000080
    Foreground = 255 // 0x000000FF
}
