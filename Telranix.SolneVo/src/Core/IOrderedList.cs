using System.Collections.Generic;


namespace Telranix.SolneVo.Core;

/// <summary>
///     Defines the interface for an ordered list which is the required storage type of the SelectionSet
/// </summary>
/// <typeparam name="ItemType">Type of the items within the list</typeparam>
public interface IOrderedList<ItemType> : IList<ItemType>
{
    #region Methods

    /// <summary>
    ///     Searches for the specified object within the list and returns
    ///     the zero-based index of the first occurrence within the entire
    ///     list.
    /// </summary>
    /// <param name="item">
    ///     The Value to locate. The Value can be null.
    /// </param>
    /// <returns>
    ///     The index of the first occurrence of the item in the list, if found; otherwise -1,
    /// </returns>

    new int BinarySearch(ItemType item);

    #endregion
}
