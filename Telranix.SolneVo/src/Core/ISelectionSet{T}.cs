/*
 * Read-only view of a typed selection: count, emptiness, a primary item and the whole list.
 */
using System.Collections.ObjectModel;
namespace Telranix.SolneVo.Core
{
    public interface ISelectionSet<T>
    {
        int Count { get; }
        bool IsEmpty { get; }
        T PrimarySelection { get; }
        ReadOnlyCollection<T> Selection { get; }
    }
}
