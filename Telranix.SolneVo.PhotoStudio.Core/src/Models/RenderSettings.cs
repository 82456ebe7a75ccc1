/*
 * Gathers every public property whose value is a CorrectionSettings, forwards their change and
 * merge events as its own, and converts the whole set to and from JSON. Initialize must run before
 * changes are forwarded; it also records the property name of each correction, which the change
 * handler needs to build dotted names. Uninitialize detaches the same handlers. Saving is driven
 * by a list of PropertyToSerialize entries from GetSettingsProperties, and a subclass can filter
 * that list through TryGetPropTo.
 */
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Mvvm;
using Telranix.SolneVo.PhotoStudio.Core.Properties;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    public class RenderSettings : NotificationObject
    {
        private Dictionary<CorrectionSettings, string> _correctionSettingsDictionary;

        public RenderSettings()
        {
            _correctionSettingsDictionary = new Dictionary<CorrectionSettings, string>();
        }

        public virtual bool HasProFeatures()
        {
            return false;
        }

        public void Initialize()
        {
            foreach (CorrectionSettings correction in GetCorrectionsAndCoordinators())
            {
                correction.PropertyChanged += correction_PropertyChanged;
                correction.MergeStarted += OnMergeStarted;
                correction.MergeEnded += OnMergeEnded; 
            }
        }

        public void Uninitialize()
        {
            foreach (CorrectionSettings correction in GetCorrectionsAndCoordinators())
            {
                correction.PropertyChanged -= correction_PropertyChanged;
                correction.MergeStarted -= OnMergeStarted;
                correction.MergeEnded -= OnMergeEnded;
            }
        }

        /// <summary>
        /// Besides returning the corrections, this records each correction object's property name
        /// the first time it is seen, so if one object sits under two properties, the first name
        /// found is kept. Properties whose value is null are skipped.
        /// </summary>
        private List<CorrectionSettings> GetCorrectionsAndCoordinators(params string[] ignore)
        {
            List<CorrectionSettings> correctionSettingsList = new List<CorrectionSettings>();
            foreach (PropertyInfo propertyInfo in this.GetPropertiesOfType<CorrectionSettings>(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public))
            {
                if (ignore.Contains(propertyInfo.Name))
                {
                    continue;
                }

                if (propertyInfo.GetValue(this, null) is CorrectionSettings correctionSettings)
                {
                    if (!_correctionSettingsDictionary.ContainsKey(correctionSettings))
                    {
                        _correctionSettingsDictionary.Add(correctionSettings, propertyInfo.Name);
                    }
                    correctionSettingsList.Add(correctionSettings);
                }
            }

            return correctionSettingsList;
        }

        public bool CanReset()
        {
            return GetCorrectionsAndCoordinators().Any(s => s.CanReset);
        }

        public void Reset()
        {
            GetCorrectionsAndCoordinators().ForEach(s => s.Reset());
        }
        public event PropertyChangedEventHandler Merging;
        public event PropertyChangedEventHandler Merged;

        private void OnMergeEnded(object sender, PropertyChangedEventArgs e)
        {
            Merged?.Invoke(this, e);
        }

        private void OnMergeStarted(object sender, PropertyChangedEventArgs e)
        {
            Merging?.Invoke(this, e);
        }

        private void correction_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var correction = (CorrectionSettings)sender;
            // A change that the correction marks as ignored neither invalidates it nor gets
            // forwarded.
            if (correction.IsIgnored(e.PropertyName))
            {
                return;
            }

            correction.Invalidate();

            // For a correction stored under "Crop" and a change to "Angle", the full name is
            // "Crop.Angle"; the lookup relies on Initialize having recorded this correction.
            string fullName = _correctionSettingsDictionary[correction] + "." + e.PropertyName;
            // Only detailed args carry old and new values, so plain PropertyChangedEventArgs are
            // not forwarded.
            if (e is DetailedPropertyChangedEventArgs detailedE)
            {
                PropertyChanged?.Invoke(this, new SettingsPropertyChangedEventArgs(correction, fullName, e.PropertyName, detailedE.OldValue, detailedE.NewValue));
            }
        }

        public event SettingsPropertyChangedEventHandler PropertyChanged;
        public event DetailedCollectionChangedEventHandler CollectionChanged;

        private List<PropertyToSerialize> _settingsProperties = null;

        /// <summary>
        /// Without a list, this saves in Complete mode; the contract resolver gets the list and
        /// uses it to decide what is written.
        /// </summary>
        public string Save(List<PropertyToSerialize> properties = null, Formatting formatting = Formatting.None)
        {
            if (properties == null)
            {
                properties = GetSettingsProperties(CreatePresetMode.Complete);
            }

            DynamicContractResolver contractResolver = new DynamicContractResolver(properties);
            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings { ContractResolver = contractResolver };

            return JsonConvert.SerializeObject(this, formatting, jsonSerializerSettings);
        }

        /// <summary>
        /// In the base rule, a correction still at its defaults is neither marked for saving nor
        /// marked as affecting render; returning false makes GetSettingsProperties leave the
        /// property out.
        /// </summary>
        public virtual bool TryGetPropTo(CorrectionSettings settingsBase, PropertyInfo property, CreatePresetMode createMode, out PropertyToSerialize propTo)
        {
            propTo = new PropertyToSerialize(property.Name, !settingsBase.IsDefault, !settingsBase.IsDefault);
            return true;
        }

        public List<PropertyToSerialize> GetSettingsProperties(CreatePresetMode createMode = CreatePresetMode.Partial)
        {
            // Only Default mode is cached. Partial, Complete and Minimal build a new list on every
            // call and return before the cache is touched, while Default builds the list once and
            // then returns the stored one.
            if (_settingsProperties == null || createMode != CreatePresetMode.Default)
            {
                List<PropertyToSerialize> properties = new List<PropertyToSerialize>();
                foreach (PropertyInfo property in this.GetType().GetProperties())
                {
                    if (property.GetValue(this, null) is CorrectionSettings settingsBase && TryGetPropTo(settingsBase, property, createMode, out PropertyToSerialize propTo))
                    {
                        properties.Add(propTo);
                    }
                }

                // OrderBy is stable, so the second sort puts "Adjustment" first and keeps the rest
                // alphabetical by display name, e.g. Adjustment, Crop, Frame.
                properties = properties.OrderBy(p => p.LocalizedPropertyName).OrderBy(p => p.PropertyName == "Adjustment" ? 0 : 1).ToList();

                if (createMode == CreatePresetMode.Partial)
                {
                    return properties;
                }
                if (createMode == CreatePresetMode.Complete)
                {
                    properties.ForEach(p => p.IsSerialized = true);
                    // Sub-properties are set explicitly too, since a node with a parent does not
                    // push its value down.
                    properties.SelectMany(p => p.SubProperties).ToList().ForEach(p => p.IsSerialized = true);
                    return properties;
                }
                else if(createMode == CreatePresetMode.Minimal)
                {
                    properties.ForEach(p => p.IsSerialized = p.IsStandard);
                    // Each child takes its own IsStandard, so a parent whose children differ ends
                    // up null once it recomputes.
                    properties.SelectMany(p => p.SubProperties).ToList().ForEach(p => p.IsSerialized = p.IsStandard);
                    return properties;
                }

                _settingsProperties = properties;
            }
            return _settingsProperties;
        }

        /// <summary>
        /// Type names in the JSON are not used, and every deserialization error is marked handled,
        /// so bad members are skipped instead of failing the parse. The result has no handlers
        /// attached until Initialize is called.
        /// </summary>
        public static RenderSettings Parse(string text)
        {
            return JsonConvert.DeserializeObject<RenderSettings>(text, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None,
                Error = (se, ev) => { ev.ErrorContext.Handled = true; }
            });
        }               
    }
}
