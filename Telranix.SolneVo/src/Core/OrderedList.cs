using System;
using System.Collections.Generic;


namespace Telranix.SolneVo.Core;

/// <summary>
///     Ordered list used as a storage mechanism by the SelectionSet
/// </summary>
/// <typeparam name="ItemType">Type of the items stored in the list</typeparam>
public class OrderedList<ItemType> : List<ItemType>, IOrderedList<ItemType>
{
    #region Non-Public Members

    /// <summary>
    /// Lookups assume the list is sorted by this comparer. Inherited List&lt;T&gt; Add and Insert
    /// ignore it; only ICollection&lt;T&gt;.Add keeps the order.
    /// </summary>
    private IComparer<ItemType> m_comparer;

    #endregion

    #region Constructors

    /// <summary>
    ///     Creates an OrderedList sorted by the items' own ordering (IComparable)
    /// </summary>
    public OrderedList() : this(Comparer<ItemType>.Default) {
    }

    /// <summary>
    ///     Creates an OrderedList using the provided comparer to define the sort ordering
    /// </summary>
    /// <param name="comparer">Comparer used to define the sort ordering for the list elements</param>
    public OrderedList(IComparer<ItemType> comparer) => m_comparer = comparer;

    /// <summary>
    ///     Creates an OrderedList using the provided comparer to define the sort ordering
    /// </summary>
    /// <param name="comparer">Comparer used to define the sort ordering for the list elements</param>
    /// <param name="copyFrom">Collection of items to copy into the new list</param>
    public OrderedList(IComparer<ItemType> comparer, ICollection<ItemType> copyFrom)
        : this(comparer) {
        AddRange(copyFrom);
        // Sorting after AddRange accepts unordered input; unlike Add, duplicates are not rejected
        // here.
        Sort(m_comparer);
    }

    #endregion

    #region IList<T> Members

    int IList<ItemType>.IndexOf(ItemType item) {
        var index = BinarySearch(item, m_comparer);

        // A negative search result means not found and becomes -1.
        return index >= 0 ? index : -1;
    }

    void IList<ItemType>.Insert(int index, ItemType item) {
        Insert(index, item);
    }

    void ICollection<ItemType>.Add(ItemType item) {
        var i = BinarySearch(item, m_comparer);

        if (i >= 0) {
            throw new ArgumentException("StringTable.ItemIsAlreadyPresentInList");
        }

        // ~i is the insertion point: in [2, 5, 9], searching 7 returns ~2, so 7 goes to index 2.
        // Items equal by the comparer throw instead.
        Insert(~i, item);
    }

    bool ICollection<ItemType>.Contains(ItemType item) => item != null && BinarySearch(item, m_comparer) >= 0;

    bool ICollection<ItemType>.Remove(ItemType item) {
        var index = BinarySearch(item, m_comparer);

        if (index >= 0) {
            RemoveAt(index);

            return true;
        }

        return false;
    }

    #endregion

    #region IOrderedList<T> Members

    int IOrderedList<ItemType>.BinarySearch(ItemType item) {
        return BinarySearch(item, m_comparer);
    }

    #endregion
    }
