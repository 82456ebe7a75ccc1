/*
 * Provides a scene element base whose children collection is created on first access and reused
 * afterwards, and exposes the base view model cast to PhotomontageViewModel.
 */
using Telranix.SolneVo.DesignSurface.ViewModels;

namespace Telranix.SolneVo.PhotoStudio.Modules.Photomontage.ViewModels;

public class SceneElementEx : SceneElement
{
    private SceneElementChildrenCollection _children;

    public override ISceneElementChildrenCollection Children
    {
        get
        {
            if (_children == null)
            {
                _children = new SceneElementChildrenCollection(this);
            }
            return _children;
        }
    }

    public PhotomontageViewModel ViewModel => (PhotomontageViewModel)base.ViewModel;
}
