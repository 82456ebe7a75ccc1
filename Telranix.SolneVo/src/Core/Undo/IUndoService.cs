/*
 * Contract for an undo history that keeps separate undo and redo stacks of containers. Changes are
 * recorded either as single units or through transactions. UndoService implements it, and
 * SceneDocument forwards its own undo API to it.
 */
using System;
using System.Collections.Generic;

namespace Telranix.SolneVo.Core.Undo;

/// <summary>
/// Undo and redo stacks of containers, filled through transactions or single units.
/// </summary>
public interface IUndoService
{
    event EventHandler<UndoStackChangedEventArgs> UndoStackChanged;
    event EventHandler<UndoStackChangedEventArgs> RedoStackChanged;

    bool IsEnabled { get; set; }
    bool IsDirty { get; }
    bool CanUndo { get; }
    bool CanRedo { get; }
    bool IsUndoingOrRedoing { get; }
    bool HasOpenContainer { get; }
    IEnumerable<IUndoUnitContainer> UndoStack { get; }
    IEnumerable<IUndoUnitContainer> RedoStack { get; }

    void Add(IUndoUnit unit);
    IUndoTransaction CreateUndoTransaction(string description, bool hidden);
    /// <summary>
    /// The optional predicate picks a target step; UndoService keeps undoing until it has undone a
    /// step the predicate accepts.
    /// </summary>
    void Undo(Predicate<IUndoUnitContainer> predicate = null);
    void Redo(Predicate<IUndoUnitContainer> predicate = null);
    void Clear();
    /// <summary>
    /// Records the current top of the undo stack as the saved state that IsDirty compares against.
    /// </summary>
    void SetClean();
}
