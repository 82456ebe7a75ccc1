/*
 * Undo unit that replays one insert, remove or replace on a list-valued property of a scene
 * element, finding the list through the view model on every call.
 */
using System.Collections;
using System.Globalization;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Undo;
using Telranix.SolneVo.DesignSurface.Models;

namespace Telranix.SolneVo.DesignSurface.ViewModels;

/// <summary>
/// A null oldChildNode makes the unit an insert, and a null newChildNode makes it a remove; with
/// both set it replaces the item at index.
/// </summary>
public sealed class CollectionChangeUndoUnit(SceneViewModel vm, DocumentNode node, string propertyName, int index, object? oldChildNode, object? newChildNode) : UndoUnit
{
    #region Overrides
    public override void Redo()
    {
        base.Redo();
        this.ApplyChange();
    }

    /// <summary>
    /// Applies the pending change, then swaps old and new so the next call reverses it: inserting X
    /// at 2 leaves old X and new null, so the next call removes index 2.
    /// </summary>
    private void ApplyChange()
    {
        var list = vm.GetSceneElement(node).GetPropertyValue(propertyName) as IList;
        if (oldChildNode == null)
        {
            list!.Insert(index, newChildNode);
        }
        else if (newChildNode == null)
        {
            list!.RemoveAt(index);
        }
        else
        {
            list![index] = newChildNode;
        }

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
    /// Because of the swap, after each apply this describes the reverse step.
    /// </summary>
    public override string ToString()
    {
        if (oldChildNode == null)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}[{2}]: insert {3}", node, propertyName, index, newChildNode);
        }
        if (newChildNode == null)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1}[{2}]: remove {3}", node, propertyName, index, oldChildNode);
        }
        return string.Format(CultureInfo.InvariantCulture, "{0}.{1}[{2}]: replace {3} with {4}", node, propertyName, index, oldChildNode, newChildNode);
    }
    #endregion
}
