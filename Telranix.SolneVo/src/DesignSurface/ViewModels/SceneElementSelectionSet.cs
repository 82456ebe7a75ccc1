#pragma warning disable CA1034

using System.Collections.Generic;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

public class SceneElementSelectionSet : SelectionSet<SceneElement, SceneElementOrderedCollection>
{
    private readonly SceneViewModel _viewModel;

    /// <summary>
    /// The selection is kept in document order (SceneElement.CompareTo), which agrees with the
    /// sibling order of the given comparer and also orders elements of different parents.
    /// </summary>
    public SceneElementSelectionSet(SceneViewModel viewModel, IComparer<SceneElement> comparer)
        : base(new MixedSceneElementStorageProvider(viewModel))
    {
        _viewModel = viewModel;
    }

    /// <summary>
    /// Selection changes are recorded in the document's open transaction.
    /// </summary>
    protected override IUndoService UndoService => _viewModel.Document?.UndoService;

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
