/*
 * Maps the public properties of a subclass onto an XMP structure block in WPF BitmapMetadata by
 * reflection. The namespace prefix comes from the XmpAttribute on the concrete class, and each
 * field name comes from the property's own XmpAttribute.PropertyId or else from the property name.
 * Reading sets each property found in the metadata through a public constructor of the property
 * type that takes the stored value's runtime type, and falls back to a looser key search when
 * nothing matched directly. CreateStruct writes back every property that holds an IXmpObject;
 * subclasses such as XmpDimensions only declare properties and the attribute.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XmpStructure : IXmpStructure, IXmpObject
    {
        public XmpStructure() { }

        public string GetNamespace()
        {
            // Only attributes declared on the runtime type are read (inherit is false), so each
            // subclass must carry its own XmpAttribute with a Namespace, or this throws.
            var xmpAttribute = GetType().GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
            if (xmpAttribute == null)
            {
                throw new ArgumentNullException("XmpAttribute");
            }

            if (String.IsNullOrEmpty(xmpAttribute.Namespace))
            {
                throw new ArgumentNullException("XmpAttribute.Namespace");
            }

            return xmpAttribute.Namespace;
        }

        #region ctor

        public XmpStructure(BitmapMetadata metadata)
        {
            // GetNamespace runs first, so a subclass without the attribute throws before any
            // property is read.
            InitFromMetadata(metadata, GetNamespace());
        }

        #endregion ctor

        #region IXmpObject

        public virtual object? GetValue()
        {
            return CreateStruct(GetNamespace());
        }

        #endregion IXmpObject

        /// <summary>
        /// Initializes the structure from BitmapMetadata.
        /// </summary>
        /// <param name="metadata">BitmapMetadata containing specified namespace.</param>
        /// <param name="ns">namespace prefix</param>
        protected void InitFromMetadata(BitmapMetadata metadata, string ns)
        {
            if (!String.IsNullOrEmpty(ns))
            {
                // For namespace stDim the prefix becomes "/stDim:", giving queries such as
                // "/stDim:w"; an empty namespace leaves the property ids without a prefix.
                ns = $"/{ns}:";
            }

            bool found = false;
            foreach (var prop in GetType().GetProperties())
            {
                var xmpAttribute = prop.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                string propertyId = prop.Name;
                if (xmpAttribute != null && !String.IsNullOrEmpty(xmpAttribute.PropertyId))
                {
                    propertyId = xmpAttribute.PropertyId;
                }

                // A query that is not present gives null, and the property then keeps its default
                // value.
                object objValue = metadata.GetQuery(ns + propertyId)!;
                if (objValue != null)
                {
                    var constructorInfo = prop.PropertyType.GetConstructor(new Type[] { objValue.GetType() });
                    if (constructorInfo != null)
                    {
                        var value = constructorInfo.Invoke(new[] { objValue });
                        if (value != null)
                        {
                            prop.SetValue(this, value, null);
                            found = true;
                        }
                    }
                }
            }

            // The fallback runs only when no property was set by the direct queries; a single
            // direct match is enough to skip it for all other properties.
            if (!found)
            {
                // Try to find the right properties by reading all properties
                var dico = metadata.Extract(false);
                foreach (var prop in GetType().GetProperties())
                {
                    var xmpAttribute = prop.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                    string propertyId = prop.Name;
                    if (xmpAttribute != null && !String.IsNullOrEmpty(xmpAttribute.PropertyId))
                    {
                        propertyId = xmpAttribute.PropertyId;
                    }

                    // Takes the first extracted key, in the dictionary's order, whose text ends
                    // with the property id, whatever prefix comes before it; for the id "w", any
                    // key ending in w qualifies.
                    string? sKey = dico.Keys.FirstOrDefault(q => q.EndsWith(propertyId));
                    var objValue = (!string.IsNullOrEmpty(sKey)) ? dico[sKey]! : null;

                    if (objValue != null)
                    {
                        var constructorInfo = prop.PropertyType.GetConstructor(new[] { objValue.GetType() });
                        if (constructorInfo != null)
                        {
                            var value = constructorInfo.Invoke(new[] { objValue });
                            if (value != null)
                            {
                                prop.SetValue(this, value, null);
                                found = true;
                            }
                        }
                    }
                }
            }
        }

        protected BitmapMetadata? CreateStruct(string propertiesNamespace)
        {
            // The prefix is always added here, unlike InitFromMetadata, which leaves it out when
            // the namespace is empty.
            string ns = "/" + propertiesNamespace + ":";

            var metadata = new BitmapMetadata("xmpstruct");
            foreach (var prop in GetType().GetProperties())
            {
                // Properties that are null or do not hold an IXmpObject are left out of the block.
                if (prop.GetValue(this, null) is IXmpObject xmpObject)
                {
                    var xmpAttribute = prop.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                    string propertyId = prop.Name;
                    if (xmpAttribute != null && !String.IsNullOrEmpty(xmpAttribute.PropertyId))
                    {
                        propertyId = xmpAttribute.PropertyId;
                    }

                    metadata.SetQueryIfNotNull(ns + propertyId, xmpObject.GetValue());
                }
            }

            // If no property was written, the result is null instead of an empty xmpstruct block.
            if (!metadata.Any())
            {
                return null;
            }

            return metadata;
        }
    }
}
