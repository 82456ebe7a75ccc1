using System;

namespace Telranix.SolneVo.Controls
{
    /// <summary>
    /// Describes the animated change of a background brush.
    /// </summary>
    public class BrushTransition
    {
        public TimeSpan Duration { get; set; } = TimeSpan.FromMilliseconds(150);
    }
}
