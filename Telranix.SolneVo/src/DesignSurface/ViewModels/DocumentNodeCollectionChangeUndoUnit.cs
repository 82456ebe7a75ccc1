/*
 * Undo unit for one child insert, remove or replace on a document node, carried out by
 * SceneViewModel.ApplyChildrenChange.
 */
using System.Globalization;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

public sealed class DocumentNodeCollectionChangeUndoUnit(SceneViewModel vm, DocumentNode node, int index, DocumentNode? oldChildNode, DocumentNode? newChildNode) : UndoUnit
{
    #region Overrides
    public override void Redo()
    {
        base.Redo();
        this.ApplyChange();
    }

    /// <summary>
    /// After delegating, swaps old and new so that the next Undo or Redo performs the inverse:
    /// removing Y at 0 turns into inserting Y at 0.
    /// </summary>
    private void ApplyChange()
    {
        vm.ApplyChildrenChange(node, index, oldChildNode, newChildNode);

        var temp = oldChildNode;
        oldChildNode = newChildNode;
        newChildNode = temp;
    }

    public override void Undo()
    {
        base.Undo();
        this.ApplyChange();
    }

    /// <summary>
    /// Because of the swap, this describes the step the next call would take.
    /// </summary>
    public override string ToString()
    {
        if (oldChildNode == null)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]: insert {2}", node, index, newChildNode);
        }
        if (newChildNode == null)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]: remove {2}", node, index, oldChildNode);
        }
        return string.Format(CultureInfo.InvariantCulture, "{0}[{1}]: replace {2} with {3}", node, index, oldChildNode, newChildNode);
    }
    #endregion
}
