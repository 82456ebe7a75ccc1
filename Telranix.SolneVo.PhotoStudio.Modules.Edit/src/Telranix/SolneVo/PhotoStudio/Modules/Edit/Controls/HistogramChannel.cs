/*
 * Lists the histogram channels: combined RGB, single R, G or B, and L.
 */
namespace Telranix.SolneVo.PhotoStudio.Modules.Edit.Controls;

public enum HistogramChannel
{
    RGB,
    R,
    G,
    B,
    L
}
