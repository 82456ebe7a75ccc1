/*
 * Base view model that implements INotifyDataErrorInfo on Prism's BindableBase, checking
 * properties against their DataAnnotations attributes through Validator. The constructor caches
 * every public property by name. ValidateProperty looks a name up there, stores any failures in an
 * error map and raises ErrorsChanged. A change to a property clears its stored errors, so they
 * come back only after it is validated again. ValidateModel runs ValidateProperty for every cached
 * property.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Telranix.SolneVo.PhotoStudio.Core.Mvvm
{
    public abstract class ValidationViewModel : BindableBase, INotifyDataErrorInfo
    {
        /// <summary>
        /// Maps a property name to its current validation failures; the name is removed once the
        /// property passes or changes.
        /// </summary>
        private readonly Dictionary<string, List<ValidationResult>> _errors;
        private readonly Dictionary<string, System.Reflection.PropertyInfo> _properties;
        private EventHandler<DataErrorsChangedEventArgs>? _errorsChanged;

        protected ValidationViewModel()
        {
            _properties = new Dictionary<string, System.Reflection.PropertyInfo>();
            _errors = new Dictionary<string, List<ValidationResult>>();

            // GetType() returns the runtime subclass, so inherited public properties are included,
            // and a later property with the same name replaces an earlier entry.
            foreach (var propInfo in GetType().GetProperties())
            {
                _properties[propInfo.Name] = propInfo;
            }
        }

        public System.Collections.IEnumerable GetErrors(string propertyName)
        {
            // A null name, or a name that has no stored errors, yields an empty sequence.
            if (propertyName != null && _errors.TryGetValue(propertyName, out var output))
            {
                return output;
            }

            return Enumerable.Empty<object>();
        }

        /// <summary>
        /// True while any property still has stored failures.
        /// </summary>
        public bool HasErrors => _errors.Count > 0;

        /// <summary>
        /// Occurs when the validation errors have changed for a property or for the entire entity.
        /// </summary>
        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged
        {
            add => _errorsChanged += value;
            remove => _errorsChanged -= value;
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);

            if (args.PropertyName != null)
            {
                // Errors are dropped on every change, and ErrorsChanged is raised even if that
                // property had none.
                _errors.Remove(args.PropertyName);
                _errorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(args.PropertyName));
            }
        }

        public bool ValidateProperty([CallerMemberName] string? propertyName = null)
        {
            // CallerMemberName fills the name when it is omitted, so this only throws when null is
            // passed explicitly.
            if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));

            var isValid = true;
            // A name that is not a cached property is skipped and reported as valid.
            if (_properties.TryGetValue(propertyName, out var prop))
            {
                var errors = new List<ValidationResult>();
                isValid = Validator.TryValidateProperty(prop.GetValue(this),
                                     new ValidationContext(this) { MemberName = propertyName },
                                     errors);
                if (!isValid)
                {
                    _errors[propertyName] = errors;
                    _errorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
                }
                else if (_errors.Remove(propertyName))
                {
                    _errorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
                }
            }

            return isValid;
        }

        public bool ValidateModel()
        {
            bool isValid = true;
            foreach (var propertyName in _properties.Keys)
            {
                // Note: Do not use ||= to ensure proper execution of ValidateProperty 
                //       regardless of result of previous validation
                isValid &= ValidateProperty(propertyName);
            }
            // True only if every cached property passed validation.
            return isValid;
        }
    }
}
