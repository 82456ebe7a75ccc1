using System;
using System.Collections.ObjectModel;


namespace Telranix.SolneVo.Core;

/// <summary>
///     Event arguments for SelectionSetChanging event
/// </summary>
/// <typeparam name="T"></typeparam>
public class SelectionSetChangingEventArgs<T>
    : EventArgs
{
    #region Constructors

    /// <summary>
    ///     Called internally when constructing the SelectionSetChanging event arguments
    /// </summary>
    /// <param name="newSelection">New selection as a read-only collection</param>
    public SelectionSetChangingEventArgs(ReadOnlyCollection<T> newSelection) => NewSelection = newSelection;

    #endregion

    #region Public Properties

    /// <summary>
    ///     Indicates the new holder set. Do not update this collection but rather, where necessary, retain a reference to it
    ///     if you need to retain the selection information
    /// </summary>
    public ReadOnlyCollection<T> NewSelection { get; private set; }

    #endregion
}
