/*
 * Declares a plain List of SceneElement, which TrackerHelper uses to hold the elements it frames.
 */
using System.Collections.Generic;

using Telranix.SolneVo.DesignSurface.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Tools.Behaviors
{
    public class SceneElementCollection : List<SceneElement>
    {
    }
}
