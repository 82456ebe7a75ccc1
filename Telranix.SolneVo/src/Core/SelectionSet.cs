using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telranix.SolneVo.Core.Undo;

namespace Telranix.SolneVo.Core;

/// <summary>
/// An ordered selection with a primary item. Every change replaces the storage list, raises
/// Changing with the new selection and then Changed. With createUndo, a change made while an
/// undo transaction is open is recorded in it, so undoing the transaction restores the selection.
/// </summary>
/// <typeparam name="T">Type of the selected items</typeparam>
/// <typeparam name="TStorage">Ordered list holding the selection</typeparam>
public class SelectionSet<T, TStorage> : ISelectionSet<T>
    where TStorage : IOrderedList<T>
{
    /// <summary>
    ///     Creates the lists a selection set keeps its items in
    /// </summary>
    public interface IStorageProvider
    {
        TStorage NewList();
        TStorage CopyList(ICollection<T> set);
    }

    private readonly IStorageProvider _storageProvider;
    private TStorage _selection;
    private T _primarySelection;
    private ReadOnlyCollection<T> _readOnlySelection;

    public SelectionSet(IStorageProvider storageProvider)
    {
        _storageProvider = storageProvider;
        _selection = storageProvider.NewList();
    }

    public event EventHandler<SelectionSetChangingEventArgs<T>> Changing;

    public event EventHandler Changed;

    public int Count => _selection.Count;

    public bool IsEmpty => _selection.Count == 0;

    public T PrimarySelection => _primarySelection;

    public ReadOnlyCollection<T> Selection => _readOnlySelection ??= new ReadOnlyCollection<T>(_selection);

    /// <summary>
    /// Undo service that records changes; none by default.
    /// </summary>
    protected virtual IUndoService UndoService => null;

    public bool IsSelected(T item) => _selection.Any(s => AreEqual(s, item));

    public void Clear(bool createUndo = true)
    {
        if (!IsEmpty)
            ChangeSelection(_storageProvider.NewList(), default, createUndo);
    }

    public void SetSelection(T item, bool createUndo = true)
    {
        SetSelection(new List<T> { item }, item, createUndo);
    }

    /// <summary>
    /// Without a primary item, the first item of the ordered selection becomes primary.
    /// </summary>
    public void SetSelection(ICollection<T> items, T primarySelection, bool createUndo = true)
    {
        var list = _storageProvider.CopyList(items);
        if (primarySelection == null && list.Count > 0)
            primarySelection = list[0];
        ChangeSelection(list, primarySelection, createUndo);
    }

    /// <summary>
    /// Adds the item and makes it primary.
    /// </summary>
    public void ExtendSelection(T item, bool createUndo = true)
    {
        if (IsSelected(item))
            return;
        var items = new List<T>(_selection) { item };
        ChangeSelection(_storageProvider.CopyList(items), item, createUndo);
    }

    public void ToggleSelection(T item, bool createUndo = true)
    {
        if (IsSelected(item))
            RemoveSelection(item, createUndo);
        else
            ExtendSelection(item, createUndo);
    }

    /// <summary>
    /// Adds the items not yet selected in one change. The primary item is kept; with none, the
    /// first item of the result becomes primary.
    /// </summary>
    public void ExtendSelection(ICollection<T> items, bool createUndo = true)
    {
        var added = items.Where(i => !IsSelected(i)).ToList();
        if (added.Count == 0)
            return;
        ChangeSelectionKeepingPrimary(new List<T>(_selection).Concat(added).ToList(), createUndo);
    }

    /// <summary>
    /// Removes the selected items and adds the others, in one change. The primary item is kept
    /// while it stays selected; otherwise the first item of the result becomes primary.
    /// </summary>
    public void ToggleSelection(ICollection<T> items, bool createUndo = true)
    {
        if (items.Count == 0)
            return;
        var result = _selection.Where(s => !items.Any(i => AreEqual(i, s))).ToList();
        result.AddRange(items.Where(i => !IsSelected(i)));
        ChangeSelectionKeepingPrimary(result, createUndo);
    }

    private void ChangeSelectionKeepingPrimary(List<T> items, bool createUndo)
    {
        var list = _storageProvider.CopyList(items);
        T primary = list.Any(s => AreEqual(s, _primarySelection)) ? _primarySelection : (list.Count > 0 ? list[0] : default);
        ChangeSelection(list, primary, createUndo);
    }

    /// <summary>
    /// When the primary item is removed, the first remaining item becomes primary.
    /// </summary>
    public void RemoveSelection(T item, bool createUndo = true)
    {
        if (!IsSelected(item))
            return;
        var list = _storageProvider.CopyList(_selection.Where(s => !AreEqual(s, item)).ToList());
        T primary = AreEqual(_primarySelection, item) ? (list.Count > 0 ? list[0] : default) : _primarySelection;
        ChangeSelection(list, primary, createUndo);
    }

    private void ChangeSelection(TStorage selection, T primarySelection, bool createUndo)
    {
        var undoService = createUndo ? UndoService : null;
        if (undoService != null && undoService.IsEnabled && undoService.HasOpenContainer && !undoService.IsUndoingOrRedoing)
            undoService.Add(new SelectionUndoUnit(this, _selection, _primarySelection, selection, primarySelection));
        else
            ApplySelection(selection, primarySelection);
    }

    private void ApplySelection(TStorage selection, T primarySelection)
    {
        Changing?.Invoke(this, new SelectionSetChangingEventArgs<T>(new ReadOnlyCollection<T>(selection)));
        _selection = selection;
        _primarySelection = primarySelection;
        _readOnlySelection = null;
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private static bool AreEqual(T x, T y) => EqualityComparer<T>.Default.Equals(x, y);

    /// <summary>
    /// Swaps between the selection before and after a change.
    /// </summary>
    private sealed class SelectionUndoUnit : UndoUnit
    {
        private readonly SelectionSet<T, TStorage> _owner;
        private readonly TStorage _oldSelection;
        private readonly T _oldPrimary;
        private readonly TStorage _newSelection;
        private readonly T _newPrimary;

        public SelectionUndoUnit(SelectionSet<T, TStorage> owner, TStorage oldSelection, T oldPrimary, TStorage newSelection, T newPrimary)
        {
            _owner = owner;
            _oldSelection = oldSelection;
            _oldPrimary = oldPrimary;
            _newSelection = newSelection;
            _newPrimary = newPrimary;
        }

        public override void Redo()
        {
            base.Redo();
            _owner.ApplySelection(_newSelection, _newPrimary);
        }

        public override void Undo()
        {
            base.Undo();
            _owner.ApplySelection(_oldSelection, _oldPrimary);
        }
    }
}
