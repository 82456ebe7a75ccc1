/*
 * Recent-color entry with optional start and end colors, an integer scale-or-angle value, and a
 * selection flag.
 */
using System.Windows.Media;

namespace Telranix.SolneVo.PhotoStudio.Modules.RemoveBg.Models
{
    public class GradientColor : IRecentColor
    {
        public Color? StartColor { get; set; }

        public Color? EndColor { get; set; }

        public int ScaleOrAngle { get; set; }

        public bool IsSelected { get; set; }
    }
}
