/*
 * Base class for correction settings that uses reflection over a subclass's own public read-write
 * properties to reset them and to decide whether they still hold default values, by comparing them
 * with a freshly constructed instance of the same runtime type. IsDefault drives IsIdentity,
 * CanReset and AffectsRender. Reset copies the defaults in through ResetCore, turns IsActive back
 * on and re-raises the derived flags. Properties marked with IgnoreCorrectionAttribute are
 * collected lazily and re-announced by Invalidate. PushChange and Pop keep a nesting count, so
 * MergeStarted fires only on the outermost push and MergeEnded only when the count returns to
 * zero.
 */
using Telranix.SolneVo.Core.Mvvm;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public class CorrectionSettings : NotificationObject
    {
        /// <summary>
        /// One default-constructed instance per runtime type, shared by all instances and filled
        /// the first time IsDefault is read for that type.
        /// </summary>
        private static Dictionary<Type, CorrectionSettings?> s_defaultValue = new Dictionary<Type, CorrectionSettings?>();

        /// <summary>
        /// Ignored properties names
        /// </summary>
        private List<string>? _ignoredProperties;

        public CorrectionSettings()
        {
            _isActive = true;
            // The command's can-execute check reads CanReset, so Reset is offered only while the
            // correction is inactive or some property differs from its default.
            ResetCommand = new RelayCommand(Reset, () => CanReset);
        }

        [JsonIgnore]
        public RelayCommand ResetCommand
        {
            get => _resetCommand;
            set => SetAndRaisePropertyChanged(ref _resetCommand, value);
        }
        private RelayCommand _resetCommand;

        /// <summary>
        /// Gets or sets a value indicating if this correction should be taken into account
        /// </summary>
        /// <remarks>
        /// This property will be automatically changed when reseting the correction if <see cref="IsDefault"/> do not indicate that the values are default.
        /// </remarks>
        public bool IsActive
        {
            get => _isActive;
            set => SetAndRaisePropertyChanged(ref _isActive, value);
        }
        private bool _isActive;

        /// <summary>
        /// DeclaredOnly limits the result to properties declared on the runtime type itself, so for
        /// a subclass the properties inherited from this base class, such as IsActive, are neither
        /// reset nor compared.
        /// </summary>
        private List<PropertyInfo> GetProperties()
        {
            return (from p in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    where p.CanWrite && p.CanRead
                    select p).ToList();
        }

        [JsonIgnore]
        public bool AffectsRender
        {
            // An active correction whose values are all default yields false here, because it
            // would not change the image.
            get => IsActive && !IsIdentity;
        }

        [JsonIgnore]
        public virtual bool CanReset
        {
            // True when the correction is switched off even if its values are default, because
            // Reset also turns IsActive back on.
            get => !IsActive || !IsDefault;
        }

        public void Reset()
        {
            ResetCore();
            IsActive = true; // NOTE: Keep after ResetCore since properties can override IsActive value

            // These flags are computed and ResetCore writes through reflection, so bindings to
            // them would not refresh unless they are raised here.
            RaisePropertyChanged(nameof(IsDefault));
            RaisePropertyChanged(nameof(IsIdentity));
            RaisePropertyChanged(nameof(AffectsRender));
        }

        /// <summary>
        /// Each call builds a new default instance of the runtime type rather than using the cached
        /// one, so the type needs a parameterless constructor.
        /// </summary>
        protected virtual void ResetCore()
        {
            // Default reset behavior to copy values from default settings for all properties

            var defaultSettings = Activator.CreateInstance(GetType());

            foreach (var property in GetProperties())
            {
                try
                {
                    // Any exception from reading or setting a property is swallowed, so that
                    // property keeps its current value and the loop goes on to the next one.
                    property.SetValue(this, property.GetValue(defaultSettings, null), null);
                }
                catch (Exception)
                {
                }
            }
        }

        [JsonIgnore]
        public virtual bool IsIdentity
        {
            // Subclasses can override this when some non-default values still leave the image
            // unchanged.
            get => IsDefault;
        }

        [JsonIgnore]
        public virtual bool IsDefault
        {
            get
            {
                var type = GetType();
                if (!s_defaultValue.TryGetValue(type, out var defaultSettings))
                {
                    defaultSettings = (CorrectionSettings?)Activator.CreateInstance(type);
                    // The assert only runs in debug builds, and the instance is cached whatever
                    // its value.
                    Debug.Assert(defaultSettings != null, $"{type} needs a default constructor");
                    s_defaultValue.Add(type, defaultSettings);
                }

                // Default behavior check value of all properties with corresponding type
                var properties = GetProperties();

                foreach (var property in properties)
                {
                    // The loop stops at the first property that differs, so the remaining
                    // properties are not read.
                    if (!IsPropertyDefault(defaultSettings, property))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Compares one property of this instance with the same property of the given instance,
        /// using a different rule for each supported type. Doubles and Rects use a closeness check
        /// rather than exact equality, and arrays are compared element by element. Any property
        /// type not listed here falls through and counts as default.
        /// </summary>
        public bool IsPropertyDefault(CorrectionSettings identity, PropertyInfo property)
        {
            if (property.PropertyType == typeof(double))
            {
                var value = (double)property.GetValue(this, null);
                var checkvalue = (double)property.GetValue(identity, null);
                if (!DoubleExtensions.IsClose(value, checkvalue))
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(double[]))
            {
                var values = (double[])property.GetValue(this, null);
                var identityValues = (double[])property.GetValue(identity, null);

                // Two null arrays are equal, so the method returns at once.
                if (values == null && identityValues == null)
                {
                    return true;
                }
                else if ((values == null && identityValues != null) || (values != null && identityValues == null) || (values?.Length != identityValues?.Length))
                {
                    return false;
                }

                for (int i = 0; i < values?.Length; i++)
                {
                    if (!DoubleExtensions.IsClose(values[i], identityValues[i]))
                    {
                        return false;
                    }
                }
            }
            else if (property.PropertyType == typeof(string))
            {
                if ((string)property.GetValue(this, null) != (string)property.GetValue(identity, null))
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(int))
            {
                if ((int)property.GetValue(this, null) != (int)property.GetValue(identity, null))
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(bool))
            {
                if ((bool)property.GetValue(this, null) != (bool)property.GetValue(identity, null))
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(Color))
            {
                if ((Color)property.GetValue(this, null) != (Color)property.GetValue(identity, null))
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(HomographyMatrix))
            {
                if ((HomographyMatrix)property.GetValue(this, null) != (HomographyMatrix)property.GetValue(identity, null))
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(Color?))
            {
                var value = (Color?)property.GetValue(this, null);
                var checkValue = (Color?)property.GetValue(identity, null);
                // Two nulls count as equal, while null against a colour does not.
                if (value.HasValue != checkValue.HasValue)
                {
                    return false;
                }

                if (value.HasValue && value.Value != checkValue!.Value)
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(Point))
            {
                if ((Point)property.GetValue(this, null) != (Point)property.GetValue(identity, null))
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(Vector3D[]))
            {
                var values = (Vector3D[])property.GetValue(this, null);
                var identityValues = (Vector3D[])property.GetValue(identity, null);

                if (values == null && identityValues == null)
                {
                    return true;
                }
                else if ((values == null && identityValues != null) || (values != null && identityValues == null) || (values?.Length != identityValues?.Length))
                {
                    return false;
                }

                for (var i = 0; i < values?.Length; ++i)
                {
                    // Vectors are compared exactly, with no closeness tolerance as is used for
                    // doubles.
                    if (values[i] != identityValues[i])
                    {
                        return false;
                    }
                }
            }
            else if (property.PropertyType.IsEnum)
            {
                // Enum values are compared by their declared names, not by their underlying
                // numbers.
                string propName = Enum.GetName(property.PropertyType, property.GetValue(this, null));
                string identityName = Enum.GetName(property.PropertyType, property.GetValue(identity, null));

                if (propName != identityName)
                {
                    return false;
                }
            }
            else if (property.PropertyType == typeof(Rect))
            {
                var rect1 = (Rect)property.GetValue(this, null);
                var rect2 = (Rect)property.GetValue(identity, null);

                if (!RectExtensions.IsClose(rect1, rect2))
                {
                    return false;
                }
            }

            // Reached when every check passed, or when the property type matched none of the
            // branches above.
            return true;
        }

        /// <summary>
        /// Looks the name up in a list that is built once on first use and reused by later calls.
        /// </summary>
        public bool IsIgnored(string propertyName)
        {
            EnsureIgnoredProperties();
            return _ignoredProperties!.Contains(propertyName);
        }

        private void EnsureIgnoredProperties()
        {
            if (_ignoredProperties is null)
            {
                // Load ignored properties

                _ignoredProperties = new List<string>();
                // Unlike GetProperties above, this scans all public properties, including
                // inherited ones, and the attribute is looked up only on each property itself.
                foreach (PropertyInfo property in GetType().GetProperties())
                {
                    if (property.GetCustomAttributes(typeof(IgnoreCorrectionAttribute), false).Length != 0)
                    {
                        _ignoredProperties.Add(property.Name);
                    }
                }
            }
        }

        public void Invalidate()
        {
            EnsureIgnoredProperties();
            // Raises PropertyChanged for each ignored property so bindings read it again; no
            // values change.
            _ignoredProperties!.ForEach(NotifyProperty);
        }

        public event PropertyChangedEventHandler? MergeStarted;
        public event PropertyChangedEventHandler? MergeEnded;

        /// <inheritdoc/>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool SetAndRaisePropertyChanged<T>(ref T propertyDataField, T value, [CallerMemberName] string? propertyName = null)
        {
            return base.SetAndRaisePropertyChanged(ref propertyDataField, value, propertyName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void PushChange([CallerMemberName] string propertyName = null!)
        {
            // Calls must be paired with Pop. For example, two nested pushes take the count to 1
            // and then 2, raising MergeStarted only on the first; two pops take it back to 1 and
            // then 0, raising MergeEnded only on the last.
            ++_mergeCount;

            if (_mergeCount == 1)
            {
                // The event arguments carry the calling member's name, taken from
                // CallerMemberName.
                MergeStarted?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void Pop([CallerMemberName] string propertyName = null!)
        {
            --_mergeCount;

            // MergeEnded is raised only when the count is exactly zero.
            if (_mergeCount == 0)
            {
                MergeEnded?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected int _mergeCount;

        private void NotifyProperty(string property)
        {
            RaisePropertyChanged(property);
        }
    }
}
