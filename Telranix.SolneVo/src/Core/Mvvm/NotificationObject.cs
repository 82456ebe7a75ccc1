using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.Core.Mvvm;

/// <summary>
/// Base for objects that notify property changes. Changes made through SetAndRaisePropertyChanged
/// carry their old and new values (<see cref="DetailedPropertyChangedEventArgs"/>).
/// </summary>
public abstract class NotificationObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void RaisePropertyChanged(object oldValue, object newValue, [CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new DetailedPropertyChangedEventArgs(propertyName, oldValue, newValue));
    }

    /// <summary>
    /// Stores the value and raises PropertyChanged only when it differs from the stored one
    /// (default equality comparer). Returns whether the value changed.
    /// </summary>
    protected virtual bool SetAndRaisePropertyChanged<T>(ref T propertyDataField, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(propertyDataField, value))
            return false;
        T oldValue = propertyDataField;
        propertyDataField = value;
        RaisePropertyChanged(oldValue, value, propertyName);
        return true;
    }
}
