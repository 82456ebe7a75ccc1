using System.Collections.Generic;
using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

/// <summary>
/// Gives the selection set a named storage type, kept in document order.
/// </summary>
public class SceneElementOrderedCollection : OrderedList<SceneElement>
{
    public SceneElementOrderedCollection()
    {
    }

    public SceneElementOrderedCollection(ICollection<SceneElement> items)
        : base(Comparer<SceneElement>.Default, items)
    {
    }
}
