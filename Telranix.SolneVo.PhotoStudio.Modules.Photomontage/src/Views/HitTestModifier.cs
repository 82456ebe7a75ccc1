using Telranix.SolneVo.DesignSurface.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.Views
{
    /// <summary>
    /// Maps a raw hit to the element a hit test reports, or null to drop the hit.
    /// </summary>
    public delegate SceneElement HitTestModifier(SceneElement element);
}
