using System.Collections.Generic;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

/// <summary>
/// The child elements of a scene element, in document order.
/// </summary>
public interface ISceneElementChildrenCollection : IList<SceneElement>
{
}
