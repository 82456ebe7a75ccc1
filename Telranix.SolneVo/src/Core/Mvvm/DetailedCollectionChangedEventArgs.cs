using System;
using System.Collections.Specialized;

namespace Telranix.SolneVo.Core.Mvvm;

public delegate void DetailedCollectionChangedEventHandler(object sender, DetailedCollectionChangedEventArgs e);

/// <summary>
/// Change of a collection held in a property, named by that property.
/// </summary>
public class DetailedCollectionChangedEventArgs : EventArgs
{
    public DetailedCollectionChangedEventArgs(string propertyName, NotifyCollectionChangedEventArgs change)
    {
        PropertyName = propertyName;
        Change = change;
    }

    public string PropertyName { get; }

    public NotifyCollectionChangedEventArgs Change { get; }
}
