using System.ComponentModel;

namespace Telranix.SolneVo.Core.Mvvm;

/// <summary>
/// Property change that also carries the value before and after the change.
/// </summary>
public class DetailedPropertyChangedEventArgs : PropertyChangedEventArgs
{
    public DetailedPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        : base(propertyName)
    {
        OldValue = oldValue;
        NewValue = newValue;
    }

    public object OldValue { get; }

    public object NewValue { get; }
}
