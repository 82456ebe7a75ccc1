using Telranix.SolneVo.Core;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

/// <summary>
/// Adds no members. It gives the selection set a named storage type.
/// </summary>
public class SceneElementOrderedCollection : OrderedList<SceneElement>
{
}
