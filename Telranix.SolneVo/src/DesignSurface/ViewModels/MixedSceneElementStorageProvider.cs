/*
 * Supplies the selection set with its storage lists: NewList gives an empty
 * SceneElementOrderedCollection, and CopyList gives a new one filled from the given elements.
 */
using System.Collections.Generic;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

public class MixedSceneElementStorageProvider : SelectionSet<SceneElement, SceneElementOrderedCollection>.IStorageProvider
{
    private readonly SceneViewModel viewModel;

    public MixedSceneElementStorageProvider(SceneViewModel viewModel)
    {
        this.viewModel = viewModel;
    }

    public SceneElementOrderedCollection NewList()
    {
        return new SceneElementOrderedCollection();
    }

    public SceneElementOrderedCollection CopyList(ICollection<SceneElement> set)
    {
        return new SceneElementOrderedCollection(set);
    }
}
