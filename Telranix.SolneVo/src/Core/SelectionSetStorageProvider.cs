using System.Collections.Generic;


namespace Telranix.SolneVo.Core;

/// <summary>
///     Creates storage for a selection set based on the use of an ordered list
/// </summary>
/// <typeparam name="ValueType">Type of the items in the selection</typeparam>
public class SelectionSetStorageProvider<ValueType>
    : SelectionSet<ValueType, OrderedList<ValueType>>.IStorageProvider
{
    #region Non-Public Members

    /// <summary>
    /// Every list this provider creates, empty or copied, shares this comparer, so all selections
    /// sort the same way; CopyList sorts the copied items by it.
    /// </summary>
    private IComparer<ValueType> m_comparer;

    #endregion

    #region Constructors

    /// <summary>
    ///     Constructor
    /// </summary>
    /// <param name="comparer">Required to sort the ordering</param>
    public SelectionSetStorageProvider(IComparer<ValueType> comparer) => m_comparer = comparer;

    #endregion

    #region IStorageProvider Members

    /// <summary>
    ///     Creates a new empty collection
    /// </summary>
    /// <returns>New collection</returns>
    public OrderedList<ValueType> NewList() => new(m_comparer);

    /// <summary>
    ///     Copies a collection and returns the copy
    /// </summary>
    /// <param name="set">Collection to copy</param>
    /// <returns>Copied collection</returns>
    public OrderedList<ValueType> CopyList(ICollection<ValueType> set) => new(m_comparer, set);

    #endregion
   }
