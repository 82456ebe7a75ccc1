/*
 * Observable typed selection: count, emptiness, a primary item and the list, with changing and
 * changed events for both the selection and the primary item.
 */
using System;
using System.Collections.ObjectModel;
namespace Telranix.SolneVo.Documents.Selection
{
    public interface ISelectionSet<T>
    {
        event EventHandler SelectionChanging;
        event EventHandler SelectionChanged;
        event EventHandler PrimarySelectionChanging;
        event EventHandler PrimarySelectionChanged;
        int Count { get; }
        bool IsEmpty { get; }
        T PrimarySelection { get; }
        ReadOnlyCollection<T> Selection { get; }
    }
}
