using System;

namespace Telranix.SolneVo.Core.Undo;

/// <summary>
/// Tells what happened to an undo or redo stack and which container was pushed or popped (null
/// when the stack was cleared).
/// </summary>
public class UndoStackChangedEventArgs : EventArgs
{
    public UndoStackChangedEventArgs(UndoStackChangeType changeType, IUndoUnitContainer container)
    {
        ChangeType = changeType;
        Container = container;
    }

    public UndoStackChangeType ChangeType { get; }

    public IUndoUnitContainer Container { get; }
}
