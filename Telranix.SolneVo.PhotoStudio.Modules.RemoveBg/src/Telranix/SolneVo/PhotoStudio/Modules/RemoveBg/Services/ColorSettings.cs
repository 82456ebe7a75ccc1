/*
 * Start and end colors plus one integer used as either scale or angle.
 */
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Services;

public class ColorSettings
{
    public Color? StartColor { get; set; }
    public Color? EndColor { get; set; }
    public int ScaleOrAngle { get; set; }
}
