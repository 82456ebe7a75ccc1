/*
 * Limits which properties Json.NET writes, based on the caller's PropertyToSerialize list. On an
 * ElementsLayer or subclass, properties whose type derives from Background are kept only when
 * listed with IsSerialized not false. Inside a Background object, the layer property holding that
 * type is looked up by name to pick its listed subproperties. The layer type must therefore be
 * resolved before its Background types.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telranix.SolneVo.PhotoStudio.Core.Models
{
    //Custom JSON Contract Resolver, Properties and Subproperties names can be serialized
    public class DynamicContractResolver : DefaultContractResolver
    {
        IList<PropertyToSerialize> _propertiesToSerialize;
        /// <summary>
        /// Set when a layer type is resolved and read later to find which layer property holds a
        /// given Background type.
        /// </summary>
        Type _customListType; //Last processed custom list type
        public DynamicContractResolver(IList<PropertyToSerialize> propertiesToSerialize)
        {
            _propertiesToSerialize = propertiesToSerialize;
        }
        protected override IList<JsonProperty> CreateProperties(Type type,
                                                MemberSerialization memberSerialization)
        {
            if (type == typeof(ElementsLayer) || type.IsSubclassOf(typeof(ElementsLayer)))
            {
                _customListType = type;
                return base.CreateProperties(type, memberSerialization).Where(p => p.PropertyType.IsSubclassOf(typeof(Background)) == false || _propertiesToSerialize.Any(p2 => p2.PropertyName == p.PropertyName && p2.IsSerialized != false)).ToList();
            }
            else if (type.IsSubclassOf(typeof(Background)))
            {
                IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);
                string subpropertyName;
                if (_customListType != null)
                    subpropertyName = _customListType.GetProperties().First(p => p.PropertyType == type).Name;
                else
                    subpropertyName = typeof(ElementsLayer).GetProperties().First(p => p.PropertyType == type).Name;
                // First throws InvalidOperationException if no layer property has this type or the
                // list has no entry for its name.
                PropertyToSerialize subpropertyToSerialize = _propertiesToSerialize.First(p => p.PropertyName == subpropertyName);
                // An empty SubProperties list keeps every property except IsExpanded. Otherwise
                // only the names listed there survive; for example, a subproperty listed with
                // IsSerialized false is dropped.
                if (subpropertyToSerialize.SubProperties.Count > 0)
                {
                    return properties.Where(p => subpropertyToSerialize.SubProperties.Any(p2 => p2.PropertyName == p.PropertyName && p2.IsSerialized != false)).ToList();
                }
                else
                {
                    return properties.Where(p => p.PropertyName != nameof(Background.IsExpanded)).ToList();
                }
            }

            return base.CreateProperties(type, memberSerialization).ToList();
        }
    }
}
