/*
 * Keeps one object per XMP schema and moves their values to and from WPF BitmapMetadata. Read
 * finds the XMP block inside the image metadata, either directly, under the jpg or tiff query
 * path, or under the first key ending in "/xmp". It then splits each query into a namespace prefix
 * and a property id. It picks the schema through GetSchemaFromNamespace and fills the matching
 * property through a constructor that takes either BitmapMetadata or string. Queries whose prefix
 * resolves to a schema but have no matching property go into _unknownQueries, which Save writes
 * back after the schema properties. SavePng builds XML text from the same schema objects instead
 * of a BitmapMetadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Media.Imaging;

using Telranix.SolneVo.Imaging.Xmp.Schemas;

namespace Telranix.SolneVo.Imaging.Xmp
{
    public class XMP
    {
        /// <summary>
        /// Each schema object is created once and exposed through a getter-only property. Read
        /// fills these same instances in place, and Save and SavePng read them back.
        /// </summary>
        private Iptc4xmpExtSchema m_Iptc4xmpExt = new Iptc4xmpExtSchema();
        private Iptc4xmpCoreSchema m_Iptc4xmpCore = new Iptc4xmpCoreSchema();
        private AuxSchema m_aux = new AuxSchema();
        private XMPRightsManagementSchema m_xmpRights = new XMPRightsManagementSchema();

        private EXIFQueries m_exif = new EXIFQueries();
        private DublinCoreQueries m_dc = new DublinCoreQueries();
        private PhotoshopQueries m_photoshop = new PhotoshopQueries();
        private TiffQueries m_tiff = new TiffQueries();
        private xmpSchema m_xmp = new xmpSchema();
        private plusSchema m_plus = new plusSchema();

        /// <summary>
        /// Filled by Read with Dictionary.Add, so a query seen twice throws. The catch in Read then
        /// stops the remaining queries. The dictionary is a field rather than a property, so
        /// EnumerateAllSchemas never picks it up.
        /// </summary>
        public Dictionary<string, object> _unknownQueries = new Dictionary<string, object>();

        public PhotoshopQueries photoshop
        {
            get { return m_photoshop; }
        }

        public DublinCoreQueries dc
        {
            get { return m_dc; }
        }

        public xmpSchema xmp
        {
            get { return m_xmp; }
        }

        public TiffQueries tiff
        {
            get { return m_tiff; }
        }
        
        public EXIFQueries exif
        {
            get { return m_exif; }
        }

        public plusSchema plus
        {
            get { return m_plus; }
        }

        public XMPRightsManagementSchema xmpRights
        {
            get { return m_xmpRights; }
        }

        public AuxSchema aux
        {
            get { return m_aux; }
        }

        public Iptc4xmpCoreSchema Iptc4xmpCore
        {
            get { return m_Iptc4xmpCore; }
        }

        public Iptc4xmpExtSchema Iptc4xmpExt
        {
            get { return m_Iptc4xmpExt; }
        }

        /// <summary>
        /// Reflects over this class's public properties and keeps those whose values implement
        /// IXmpSchema. A schema added as such a property is written by Save and SavePng, but Read
        /// fills it only if GetSchemaFromNamespace also has a branch for its prefix.
        /// </summary>
        private IEnumerable<IXmpSchema> EnumerateAllSchemas()
        {
            List<IXmpSchema> schemas = new List<IXmpSchema>();
            foreach (System.Reflection.PropertyInfo schemaProperty in this.GetType().GetProperties())
            {
                IXmpSchema xmpSchema = schemaProperty.GetValue(this, null) as IXmpSchema;
                if (xmpSchema != null)
                {
                    schemas.Add(xmpSchema);
                }
            }
            return schemas;
        }

        PropertyInfo FindPropertyById(string xmpId, string namespaceTag)
        {
            return this.GetType().GetProperty(xmpId);
        }

        /// <summary>
        /// Compares the prefix by exact, case-sensitive string equality. Any prefix not listed
        /// returns null, which Read treats as a query to skip entirely rather than as an unknown
        /// query.
        /// </summary>
        public IXmpSchema GetSchemaFromNamespace(string ns)
        {
            if (ns == "xmp")
            {
                return xmp;
            }
            else if (ns == "tiff")
            {
                return tiff;
            }
            else if (ns == "exif")
            {
                return exif;
            }
            else if (ns == "dc")
            {
                return dc;
            }
            else if (ns == "photoshop")
            {
                return photoshop;
            }
            else if (ns == "xmpRights")
            {
                return xmpRights;
            }
            else if (ns == "aux")
            {
                return aux;
            }
            else if (ns == Namespaces.Iptc4xmpCore)
            {
                return Iptc4xmpCore;
            }
            else if (ns == "Iptc4xmpExt" || ns == Telranix.SolneVo.Imaging.Xmp.Namespaces.Iptc4xmpExt)
            {
                // Reached either by the short prefix or by the full escaped constant from
                // Namespaces.
                return Iptc4xmpExt;
            }
            else if (ns == "plus")
            {
                return plus;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns false when the Format getter throws or no XMP block can be located. Once a block
        /// is found it returns true, even if reading stopped partway through the queries.
        /// </summary>
        public bool Read(BitmapMetadata metadata)
        {
            string format = "";
            try
            {
                // The Format getter can throw on some metadata, so a failure here means there is
                // nothing to read.
                format = metadata.Format;
            }
            catch (Exception)
            {
                return false;
            }

            if (format != "xmp")
            {
                // The PNG text entry is narrowed step by step to the inner content of the
                // rdf:Description element. Each step runs only if the previous marker was found.
                if (metadata.Format == "png")
                {
                    string xmpsenseless = metadata.GetQuery("/iTXt/TextEntry") as string;
                    if (!string.IsNullOrEmpty(xmpsenseless))
                    {
                        int xmpStart = xmpsenseless.IndexOf("<x:xmpmeta");
                        if (xmpStart != -1)
                        {
                            // remove all charaters before at the end of PNG image contains image data
                            int xmpEnd = xmpsenseless.IndexOf("</x:xmpmeta>");
                            if (xmpEnd != -1)
                            {
                                // The length keeps the text from the opening tag through the end
                                // of the closing tag. For example, with "<x:xmpmeta" at 10 and
                                // "</x:xmpmeta>" at 500, the length is 500 - 10 + 12 = 502.
                                xmpsenseless = xmpsenseless.Substring(xmpStart, xmpEnd - xmpStart + "</x:xmpmeta>".Length);

                                // remove <x:xmpmeta> <rdf:Description>
                                xmpStart = xmpsenseless.IndexOf("<rdf:Description");
                                if (xmpStart != -1)
                                {
                                    // Skips to the '>' that closes the Description start tag,
                                    // because its attributes come before it.
                                    xmpStart = xmpsenseless.IndexOf('>' , xmpStart);
                                    if (xmpStart != -1)
                                    {
                                        ++xmpStart;
                                        xmpEnd = xmpsenseless.IndexOf("</rdf:Description>", xmpStart);
                                        if (xmpEnd != -1)
                                        {
                                            xmpsenseless = xmpsenseless.Substring(xmpStart, xmpEnd - xmpStart);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                else if (metadata.Format =="jpg")
                {
                    // The JPEG XMP block is a nested BitmapMetadata. If the query returns anything
                    // else, the as cast yields null and the check below returns false.
                    metadata = metadata.GetQuery("/xmp") as BitmapMetadata;
                }
                else if (metadata.Format == "tiff")
                {
                    metadata = metadata.GetQuery("/ifd/xmp") as BitmapMetadata;
                }
                else
                {
                    // Takes the first key ending in "/xmp", in the order the keys are returned,
                    // for container formats not handled above.
                    var keys = metadata.Extract(false).Keys;
                    string key = keys.FirstOrDefault(k => k.EndsWith("/xmp"));
                    if (!string.IsNullOrEmpty(key))
                    {
                        metadata = metadata.GetQuery(key) as BitmapMetadata;
                    }
                }
            }

            // Covers a missing nested block as well as a non-XMP block, so that only XMP-format
            // metadata reaches the loop.
            if (metadata == null || metadata.Format != "xmp")
            {
                return false;
            }
            // Any exception, including one thrown inside a value constructor, ends the loop
            // silently. Properties already set keep their values.
            try
            {

            // Enumerating BitmapMetadata yields the query strings of its entries.
            foreach (string query in metadata)
            {
                // Only the first ':' splits the query, so any later colons stay in the property
                // id.
                int firstSemiColumn = query.IndexOf(':');
                if (firstSemiColumn != -1)
                {
                    // Substring(1, ...) drops the leading '/'. For example, for "/dc:title" the
                    // colon is at 3, so the namespace is "dc" and the id is "title".
                    string nameSpace = query.Substring(1, firstSemiColumn - 1);
                    string xmpId = query.Substring(firstSemiColumn + 1);
                    IXmpSchema xmpSchemaObject = GetSchemaFromNamespace(nameSpace);
                    if (xmpSchemaObject != null)
                    {
                        // An exact match on the C# property name is tried first.
                        // XmpAttribute.PropertyId is the fallback for ids that differ from the
                        // property name.
                        PropertyInfo xmpProperty = xmpSchemaObject.GetType().GetProperty(xmpId);
                        if (xmpProperty == null)
                        {
                            // look for (old id) custom attribue
                            foreach (PropertyInfo p in xmpSchemaObject.GetType().GetProperties())
                            {
                                // Only the first XmpAttribute on each property is consulted.
                                XmpAttribute attr = p.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                                if (attr != null && attr.PropertyId == xmpId)
                                {
                                    xmpProperty = p;
                                    break;
                                }
                            }
                        }
                        if (xmpProperty != null)
                        {
                            // Nested structures come back as BitmapMetadata and plain values come
                            // back as strings. Any other value type, or a property type without
                            // the matching constructor, leaves the property unchanged.
                            object value = metadata.GetQuery(query);
                            if (value is BitmapMetadata)
                            {
                                // Looks up a public constructor whose single parameter is
                                // BitmapMetadata. Invoke wraps any exception from the constructor
                                // in TargetInvocationException, which the outer catch swallows.
                                ConstructorInfo constructor = xmpProperty.PropertyType.GetConstructor(new Type[]{typeof(BitmapMetadata)});
                                if (constructor != null)
                                {
                                    var instance = constructor.Invoke(new object[] { value });
                                    if (instance != null)
                                    {
                                        xmpProperty.SetValue(xmpSchemaObject, instance, null);
                                    }
                                }
                            }
                            else if (value is string)
                            {
                                // The string constructors, such as XmpInteger(string) or
                                // XmpDate(string), do the parsing, so a parse failure surfaces
                                // here as an exception.
                                ConstructorInfo constructor = xmpProperty.PropertyType.GetConstructor(new Type[] { typeof(string) });
                                if (constructor != null)
                                {
                                    var instance = constructor.Invoke(new object[] { value });
                                    if (instance != null)
                                    {
                                        xmpProperty.SetValue(xmpSchemaObject, instance, null);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // unknown query
                            _unknownQueries.Add(query, metadata.GetQuery(query));
                        }
                    }
                }
            }

            }
            catch (Exception)
            {
            }

            return true;
        }

        /// <summary>
        /// Builds a new metadata container and does not modify any existing one. The container name
        /// defaults to "xmp".
        /// </summary>
        public BitmapMetadata Save(string containerName = "xmp")
        {
            BitmapMetadata metadata = new BitmapMetadata(containerName);

            // Each property holding an IXmpObject is written at "/prefix:name", with
            // XmpAttribute.PropertyId replacing the C# name when it is set. Properties that are
            // null or not IXmpObject are skipped.
            foreach (var schemanObject in EnumerateAllSchemas())
            {
                // For example, a schema whose Namespace is "dc" gives "/dc:", and its Title
                // property then becomes "/dc:Title".
                string nspace = string.Format("/{0}:", schemanObject.Namespace);

                foreach (PropertyInfo propertyInfo in schemanObject.GetType().GetProperties())
                {
                    IXmpObject value = propertyInfo.GetValue(schemanObject, null) as IXmpObject;
                    if (value != null)
                    {
                        var attr = propertyInfo.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                        string propertyname = propertyInfo.Name;
                        if (attr != null && !string.IsNullOrEmpty(attr.PropertyId))
                        {
                            propertyname = attr.PropertyId;
                        }
                        metadata.SetQueryIfNotNull(nspace + propertyname, value.GetValue());
                    }
                }
            }
            // Writes back the exact query strings Read captured, so values with no schema property
            // still round-trip.
            foreach (var key in _unknownQueries)
            {
                metadata.SetQueryIfNotNull(key.Key, key.Value);
            }

            return metadata;
        }

        /// <summary>
        /// Returns the XMP packet as text rather than BitmapMetadata. The fixed header lines
        /// declare the namespace prefixes, then one element line follows per non-null IXmpObject
        /// property, then the closing tags.
        /// </summary>
        public string SavePng()
        {
            StringBuilder xmpsenseless = new StringBuilder();

            // insert xmp intro that correspond to png file (the other xmp from jpg image file have a different header)
            xmpsenseless.AppendLine("<x:xmpmeta xmlns:x=\"adobe:ns:meta/\" x:xmptk=\"Adobe XMP Core 5.6-c138 79.159824, 2016/09/14-01:09:01        \">");
            xmpsenseless.AppendLine("<rdf:RDFxmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\"");
            xmpsenseless.AppendLine("<rdf:Descriptionrdf:about=\"\"");
            xmpsenseless.AppendLine("xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            xmpsenseless.AppendLine("xmlns:xmp=\"http://ns.adobe.com/xap/1.0/\"");
            xmpsenseless.AppendLine("xmlns:aux=\"http://ns.adobe.com/exif/1.0/aux/\"");
            xmpsenseless.AppendLine("xmlns:photoshop=\"http://ns.adobe.com/photoshop/1.0/\"");
            xmpsenseless.AppendLine("xmlns:xmpMM=\"http://ns.adobe.com/xap/1.0/mm/\"");
            xmpsenseless.AppendLine("xmlns:stEvt=\"http://ns.adobe.com/xap/1.0/sType/ResourceEvent#\"");
            xmpsenseless.AppendLine("xmlns:stRef=\"http://ns.adobe.com/xap/1.0/sType/ResourceRef#\"");
            xmpsenseless.AppendLine("xmlns:Iptc4xmpCore=\"http://iptc.org/std/Iptc4xmpCore/1.0/xmlns/\"");
            xmpsenseless.AppendLine("xmlns:crs=\"http://ns.adobe.com/camera-raw-settings/1.0/\"");
            xmpsenseless.AppendLine("xmlns:tiff=\"http://ns.adobe.com/tiff/1.0/\"");
            xmpsenseless.AppendLine("xmlns:exif=\"http://ns.adobe.com/exif/1.0/\">");

            // Walks the schemas and properties in the same order and with the same naming rules as
            // Save.
            foreach (var schemanObject in EnumerateAllSchemas())
            {
                string nspace = string.Format("/{0}:", schemanObject.Namespace);

                foreach (PropertyInfo propertyInfo in schemanObject.GetType().GetProperties())
                {
                    IXmpObject value = propertyInfo.GetValue(schemanObject, null) as IXmpObject;
                    if (value != null)
                    {
                        var attr = propertyInfo.GetCustomAttributes(false).OfType<XmpAttribute>().FirstOrDefault();
                        string propertyname = propertyInfo.Name;
                        if (attr != null && !string.IsNullOrEmpty(attr.PropertyId))
                        {
                            propertyname = attr.PropertyId;
                        }
                        // TrimStart removes any leading '/' in the property name, so a PropertyId
                        // given as a path does not add a second slash after the prefix.
                        string fullname = nspace + propertyname.TrimStart('/');
                        // Uses ToString rather than GetValue. For the value types shown, both
                        // return the same text, and a null text value is written as an empty
                        // element body.
                        xmpsenseless.AppendLine($"<{fullname}>{value.ToString()}</{fullname}>");
                    }
                }
            }
            // Closes the three elements opened in the header, in reverse order.
            xmpsenseless.AppendLine("</rdf:Description>");
            xmpsenseless.AppendLine("</rdf:RDF>");
            xmpsenseless.AppendLine("</x:xmpmeta>");

            return xmpsenseless.ToString();
        }
    }
}
