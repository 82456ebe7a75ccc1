#pragma warning disable CA1034

using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

public class SceneElementSelectionSet : SelectionSet<SceneElement, SceneElementOrderedCollection>
{
    /// <summary>
    /// True only when the element is selected and shares the primary selection's parent. With
    /// nothing selected it is always false.
    /// </summary>
    public bool Contains(SceneElement elem)
    {
        return PrimarySelection != null
               && PrimarySelection.ParentNode == elem.ParentNode
               && Selection.Contains(elem);
    }

    private class SceneElementNamingHelper : ISelectionSetNamingHelper
    {
        string ISelectionSetNamingHelper.GetUndoString(object selectedobject)
        {
            // Throws InvalidCastException for anything that is not a SceneElement.
            return ((SceneElement)selectedobject).Name;
        }

        string ISelectionSetNamingHelper.Name
        {
            get
            {
                // A fixed key string, not text meant for display.
                return "UndoUnitTimeElementName";
            }
        }
    }
}
#pragma warning restore CA1034
