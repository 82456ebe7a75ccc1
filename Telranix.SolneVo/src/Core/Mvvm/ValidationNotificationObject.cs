using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telranix.SolneVo.Core.Mvvm;

/// <summary>
/// NotificationObject that keeps validation errors per property (INotifyDataErrorInfo).
/// </summary>
public abstract class ValidationNotificationObject : NotificationObject, INotifyDataErrorInfo
{
    private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

    public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

    /// <summary>
    /// Only non-empty lists are stored, so any key present means at least one error.
    /// </summary>
    public bool HasErrors => _errors.Count > 0;

    public IEnumerable GetErrors(string propertyName)
    {
        if (string.IsNullOrEmpty(propertyName))
            return _errors.Values.SelectMany(e => e).ToList();
        // The stored list itself is returned, not a copy.
        return _errors.TryGetValue(propertyName, out var list) ? list : Enumerable.Empty<string>();
    }

    protected void SetErrors(string propertyName, IEnumerable<string> errors)
    {
        var list = errors?.ToList();
        // A null or empty set clears the property instead of storing an empty list.
        if (list == null || list.Count == 0)
        {
            ClearErrors(propertyName);
            return;
        }
        _errors[propertyName] = list;
        OnErrorsChanged(propertyName);
    }

    protected void ClearErrors(string propertyName)
    {
        if (_errors.Remove(propertyName))
            OnErrorsChanged(propertyName);
    }

    private void OnErrorsChanged(string propertyName)
    {
        ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        // HasErrors is raised on every change, because the count may have crossed zero.
        RaisePropertyChanged(nameof(HasErrors));
    }
}
