/*
 * Holds one undo step as an ordered list of units and is itself an undo unit, which lets a
 * committed nested container sit inside its parent. Each incoming unit may merge with earlier
 * units before it is appended. Undo runs the units last to first and Redo runs them first to last,
 * each time after updating the base done state. Disposing the container disposes its units and
 * empties the list.
 */
using System;
using System.Collections.Generic;
using Telranix.SolneVo.Core.Properties;

namespace Telranix.SolneVo.Core.Undo;

/// <summary>
/// One undo step: the units added while it was open, undone in reverse order and redone in order.
/// A unit being added is first offered to the last unit for merging (deep merge walks further
/// back to the last unit with the same merge key).
/// </summary>
public class UndoUnitContainer : UndoUnit, IUndoUnitContainer, IUndoUnitProvider
{
    private readonly List<IUndoUnit> _units = new List<IUndoUnit>();
    private readonly bool _isHidden;

    public UndoUnitContainer(string description, bool isHidden = false)
    {
        Description = description;
        _isHidden = isHidden;
    }

    public string Description { get; }

    public bool IsClosed { get; set; }

    public bool IsEmpty => _units.Count == 0;

    public int ContainerId { get; set; }

    public override bool IsHidden => _isHidden;

    public IList<IUndoUnit> Units => _units;

    public IEnumerable<IUndoUnit> GetUnits() => _units;

    public void Add(IUndoUnit unit)
    {
        // UndoService closes a single-unit step right after adding its unit, so nothing can be
        // added to a step once it is on a stack.
        if (IsClosed)
            throw new InvalidOperationException(InternalErrorStringTable.CannotAddUndoUnitsToAnUndoContainerThatIsAlreadyClosed);

        // The walk goes backwards from the last unit. Each earlier unit with the same MergeKey is
        // asked to merge. When a unit does not allow deep merge, the walk stops after the last
        // unit. Example: with [a(key 1), b(key 2)] and an incoming c(key 1), a deep-merging c
        // skips b and tries a, while a plain c checks only b and is then appended.
        for (int i = _units.Count - 1; i >= 0; i--)
        {
            var previous = _units[i];
            if (previous.MergeKey == unit.MergeKey)
            {
                switch (previous.Merge(unit, out IUndoUnit merged))
                {
                    case UndoUnitMergeResult.MergedIntoOneUnit:
                        _units.RemoveAt(i);
                        previous.Dispose();
                        unit.Dispose();
                        // The merged unit goes at the end of the list, not at index i, so it moves
                        // after any units that came later than the previous unit.
                        _units.Add(merged);
                        return;
                    // The two units cancel out, and neither is kept.
                    case UndoUnitMergeResult.MergedIntoNothing:
                        _units.RemoveAt(i);
                        previous.Dispose();
                        unit.Dispose();
                        return;
                }
            }
            if (!unit.AllowsDeepMerge)
                break;
        }
        _units.Add(unit);
    }

    public override void Undo()
    {
        base.Undo();
        for (int i = _units.Count - 1; i >= 0; i--)
            _units[i].Undo();
    }

    public override void Redo()
    {
        base.Redo();
        foreach (var unit in _units)
            unit.Redo();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            foreach (var unit in _units)
                unit.Dispose();
            _units.Clear();
        }
        base.Dispose(disposing);
    }

    public override string ToString() => Description;
}
