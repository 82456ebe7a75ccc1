using System;

namespace Telranix.SolneVo.Core.Undo;

/// <summary>
/// Base of undo units. A unit starts undone: the undo service runs Redo once when the unit is
/// added, and Undo/Redo then alternate. The base Undo/Redo only track that state.
/// </summary>
public abstract class UndoUnit : IUndoUnit
{
    private bool _isDone;

    public virtual bool AllowsDeepMerge => false;

    public virtual bool CanRedo => !_isDone;

    public virtual bool CanUndo => _isDone;

    public virtual bool IsHidden => false;

    public virtual int MergeKey => 0;

    /// <summary>
    /// Called on the earlier unit with the unit added after it; the base unit never merges.
    /// </summary>
    public virtual UndoUnitMergeResult Merge(IUndoUnit otherUnit, out IUndoUnit mergedUnit)
    {
        mergedUnit = null;
        return UndoUnitMergeResult.CouldNotMerge;
    }

    public virtual void Redo()
    {
        _isDone = true;
    }

    public virtual void Undo()
    {
        _isDone = false;
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
    }
}
