/*
 * Keeps the undo and redo history as two lists used as stacks, with the top at the end, plus a
 * stack of open transaction containers. CreateUndoTransaction pushes a container onto the open
 * stack, and Add applies each unit and places it in the innermost open container. Ending a
 * transaction through UndoTransaction calls EndContainer, which either rolls the container back or
 * moves it into its parent or onto the undo stack. Undo and Redo move containers between the two
 * stacks one at a time through UndoTop and RedoTop. Listeners hear about every push, pop and clear
 * through the two events. Both stacks are public read-only views in most-recent-first order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telranix.SolneVo.Core.Properties;

namespace Telranix.SolneVo.Core.Undo;

/// <summary>
/// Undo/redo stacks of closed containers. Transactions open nested containers; a unit added to the
/// service is applied at once (its Redo runs) and recorded in the innermost open container, or as
/// a step of its own when no container is open. Hidden containers are undone and redone together
/// with the visible step next to them.
/// </summary>
public class UndoService : IUndoService
{
    private readonly List<IUndoUnitContainer> _undoStack = new List<IUndoUnitContainer>();
    private readonly List<IUndoUnitContainer> _redoStack = new List<IUndoUnitContainer>();
    private readonly Stack<UndoUnitContainer> _openContainers = new Stack<UndoUnitContainer>();
    /// <summary>
    /// A reference to the step that was on top at the last SetClean. It is null when the stack was
    /// empty then, and also for a fresh service, so a new empty service is not dirty.
    /// </summary>
    private IUndoUnitContainer _cleanMarker;
    /// <summary>
    /// Pre-incremented when used, so the first container gets id 1 and ids are never reused by this
    /// service.
    /// </summary>
    private int _nextContainerId;

    public event EventHandler<UndoStackChangedEventArgs> UndoStackChanged;
    public event EventHandler<UndoStackChangedEventArgs> RedoStackChanged;

    public bool IsEnabled { get; set; } = true;

    /// <summary>
    /// True while the top of the undo stack is not the step that was on top at the last SetClean.
    /// </summary>
    public virtual bool IsDirty => !ReferenceEquals(Peek(_undoStack), _cleanMarker);

    public virtual bool CanUndo => _undoStack.Count > 0;

    public virtual bool CanRedo => _redoStack.Count > 0;

    public bool IsUndoingOrRedoing { get; private set; }

    public bool HasOpenContainer => _openContainers.Count > 0;

    /// <summary>
    /// Most recent step first.
    /// </summary>
    public IEnumerable<IUndoUnitContainer> UndoStack => Enumerable.Reverse(_undoStack);

    /// <summary>
    /// Next step to redo first.
    /// </summary>
    public IEnumerable<IUndoUnitContainer> RedoStack => Enumerable.Reverse(_redoStack);

    public void SetClean()
    {
        _cleanMarker = Peek(_undoStack);
    }

    public void Add(IUndoUnit unit)
    {
        // The unit is applied before the enabled check runs, so a disabled service still performs
        // the change and only throws away the record of it.
        unit.Redo();
        if (!IsEnabled)
        {
            unit.Dispose();
            return;
        }
        if (_openContainers.Count > 0)
        {
            _openContainers.Peek().Add(unit);
            return;
        }
        // A unit added with no transaction open becomes a closed step of its own. The step is
        // named after the unit's ToString.
        var container = new UndoUnitContainer(unit.ToString()) { ContainerId = ++_nextContainerId };
        container.Add(unit);
        container.IsClosed = true;
        PushUndo(container);
    }

    public IUndoTransaction CreateUndoTransaction(string description, bool hidden)
    {
        var container = new UndoUnitContainer(description, hidden) { ContainerId = ++_nextContainerId };
        // The new container becomes the innermost open container, so it receives every unit added
        // until it is ended. Ends must happen in reverse order of creation.
        _openContainers.Push(container);
        return new UndoTransaction(this, container);
    }

    public virtual void Undo(Predicate<IUndoUnitContainer> predicate = null)
    {
        if (_openContainers.Count > 0)
            throw new InvalidOperationException(InternalErrorStringTable.CannotUndoFromWithinAnOpenUndoContainer);
        if (_undoStack.Count == 0)
            throw new InvalidOperationException(InternalErrorStringTable.UndoStackIsEmpty);
        // With a predicate, steps are undone until one it accepts has been undone.
        if (predicate != null && !_undoStack.Any(c => predicate(c)))
            return;

        IsUndoingOrRedoing = true;
        try
        {
            IUndoUnitContainer container;
            do
            {
                // Hidden steps on top are undone first, together with the visible step under them.
                // The Count > 1 guard leaves the bottom step for UndoTop even when that step is
                // hidden. Example: with [A, H], where H is hidden, one Undo undoes H and then A.
                while (_undoStack.Count > 1 && Peek(_undoStack).IsHidden)
                    UndoTop();
                container = UndoTop();
            }
            while (predicate != null && !predicate(container) && _undoStack.Count > 0);
        }
        finally
        {
            IsUndoingOrRedoing = false;
        }
    }

    public virtual void Redo(Predicate<IUndoUnitContainer> predicate = null)
    {
        if (_openContainers.Count > 0)
            throw new InvalidOperationException(InternalErrorStringTable.CannotRedoFromWithinAnOpenUndoContainer);
        if (_redoStack.Count == 0)
            throw new InvalidOperationException(InternalErrorStringTable.RedoStackIsEmpty);
        if (predicate != null && !_redoStack.Any(c => predicate(c)))
            return;

        IsUndoingOrRedoing = true;
        try
        {
            IUndoUnitContainer container;
            do
            {
                container = RedoTop();
                // This mirrors Undo: after the visible step is redone, the hidden steps now on top
                // of the redo stack are redone too. Continuing the Undo example, one Redo redoes A
                // and then H.
                while (_redoStack.Count > 0 && Peek(_redoStack).IsHidden)
                    RedoTop();
            }
            while (predicate != null && !predicate(container) && _redoStack.Count > 0);
        }
        finally
        {
            IsUndoingOrRedoing = false;
        }
    }

    public void Clear()
    {
        if (_openContainers.Count > 0)
            throw new InvalidOperationException(InternalErrorStringTable.CannotClearFromWithinAnOpenUndoContainer);
        // A clean state survives the clear only if it was the current one.
        if (!IsDirty)
            _cleanMarker = null;
        foreach (var container in _undoStack.Concat(_redoStack))
            container.Dispose();
        _undoStack.Clear();
        _redoStack.Clear();
        UndoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.StackCleared, null));
        RedoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.StackCleared, null));
    }

    private static IUndoUnitContainer Peek(List<IUndoUnitContainer> stack) => stack.Count > 0 ? stack[stack.Count - 1] : null;

    private IUndoUnitContainer UndoTop()
    {
        var container = Peek(_undoStack);
        // The step is undone while it is still on the undo stack, and is moved only after that.
        // The events fire after each list has changed.
        container.Undo();
        _undoStack.RemoveAt(_undoStack.Count - 1);
        UndoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.NodeRemoved, container));
        _redoStack.Add(container);
        RedoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.NodeAdded, container));
        return container;
    }

    private IUndoUnitContainer RedoTop()
    {
        var container = Peek(_redoStack);
        container.Redo();
        _redoStack.RemoveAt(_redoStack.Count - 1);
        RedoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.NodeRemoved, container));
        _undoStack.Add(container);
        UndoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.NodeAdded, container));
        return container;
    }

    /// <summary>
    /// A new step makes the redo history unreachable, so it is dropped.
    /// </summary>
    private void PushUndo(IUndoUnitContainer container)
    {
        if (_redoStack.Count > 0)
        {
            foreach (var c in _redoStack)
                c.Dispose();
            _redoStack.Clear();
            RedoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.StackCleared, null));
        }
        _undoStack.Add(container);
        UndoStackChanged?.Invoke(this, new UndoStackChangedEventArgs(UndoStackChangeType.NodeAdded, container));
    }

    /// <summary>
    /// The three checks require that a transaction be open, not already ended, and the innermost
    /// one. Otherwise InvalidOperationException is thrown.
    /// </summary>
    private void EndContainer(UndoUnitContainer container, bool commit)
    {
        if (_openContainers.Count == 0)
            throw new InvalidOperationException(InternalErrorStringTable.CannotEndWithoutOpenUndoContainer);
        if (container.IsClosed)
            throw new InvalidOperationException(InternalErrorStringTable.CannotEndClosedUndoContainer);
        if (_openContainers.Peek() != container)
            throw new InvalidOperationException(InternalErrorStringTable.CannotEndUndoContainersOutOfOrder);

        _openContainers.Pop();
        container.IsClosed = true;
        if (!commit)
        {
            // The units were applied when added, so cancelling rolls them back.
            container.Undo();
            container.Dispose();
        }
        else if (container.IsEmpty || !IsEnabled)
        {
            // An empty committed container leaves no step, and neither does any committed
            // container while the service is disabled. A nested committed container is added to
            // its parent as a single unit, so undoing the parent also undoes it.
            container.Dispose();
        }
        else if (_openContainers.Count > 0)
        {
            _openContainers.Peek().Add(container);
        }
        else
        {
            // Committing the outermost container creates a new step, which disposes the redo
            // history in PushUndo.
            PushUndo(container);
        }
    }

    private sealed class UndoTransaction : IUndoTransaction
    {
        private readonly UndoService _service;
        private UndoUnitContainer _container;

        public UndoTransaction(UndoService service, UndoUnitContainer container)
        {
            _service = service;
            _container = container;
        }

        public IUndoUnitContainer Container => _container;

        public void Commit() => End(true);

        /// <summary>
        /// Behaves the same as Commit(): mergeWithPreceding is not read.
        /// </summary>
        public void Commit(bool mergeWithPreceding) => End(true);

        public void Cancel() => End(false);

        public void Dispose()
        {
            if (_container != null)
                Cancel();
        }

        private void End(bool commit)
        {
            var container = _container;
            // The reference is cleared before the service is called, so any later Commit, Cancel
            // or Dispose on this transaction does nothing. Disposing a transaction that was never
            // committed cancels it and rolls back its units.
            _container = null;
            if (container != null)
                _service.EndContainer(container, commit);
        }
    }
}
