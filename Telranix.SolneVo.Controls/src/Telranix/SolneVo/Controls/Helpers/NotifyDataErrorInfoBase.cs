/*
 * Keeps validation errors per property name for WPF error binding: subclasses fill the protected
 * dictionary, GetErrors reads from it, and ClearErrors empties it while raising ErrorsChanged once
 * per removed property.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;

namespace Telranix.SolneVo.Controls.Helpers
{
    public class NotifyDataErrorInfoBase : INotifyDataErrorInfo
    {
        /// <summary>
        /// HasErrors counts keys, so a property whose collection is empty still reports errors
        /// until its key is removed.
        /// </summary>
        protected readonly Dictionary<string, ObservableCollection<ValidationError>> Errors; // Errors by property names

        protected NotifyDataErrorInfoBase() =>
            Errors = new Dictionary<string, ObservableCollection<ValidationError>>();

        // INotifyDataErrorInfo implementation
        public bool HasErrors => Errors.Any();

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        /// <summary>
        /// A null or unknown name yields a new empty collection, never null.
        /// </summary>
        public IEnumerable GetErrors(string propertyName) => propertyName != null && Errors.ContainsKey(propertyName)
            ? Errors[propertyName]
            : new ObservableCollection<ValidationError>();

        // OnErrorsChanged event raiser
        protected virtual void OnErrorsChanged(string propertyName) =>
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));

        // Clearer method
        protected void ClearErrors()
        {
            // The keys are copied first because removing entries while enumerating the live Keys
            // collection would throw.
            foreach (var propertyName in Errors.Keys.ToList())
            {
                Errors.Remove(propertyName);
                OnErrorsChanged(propertyName);
            }
        }
    }
}
