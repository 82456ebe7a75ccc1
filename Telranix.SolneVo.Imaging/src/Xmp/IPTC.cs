/*
 * Copies the tag entries of an IFD metadata block, read through WPF's BitmapMetadata query
 * interface, onto typed properties. Read first moves to the "/ifd" block if it was given a
 * different format. It then lists that block's query names and asks FindProperty for each one.
 * FindProperty matches a property name, or the tag string in an Iptc attribute, against the query
 * name without its leading slash. Matching values are assigned by reflection. Values with no
 * matching property, or whose type the property rejects, are kept in a private dictionary keyed by
 * the full query name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Each property is null until Read assigns it. Its attribute holds the tag string that
    /// FindProperty compares against.
    /// </summary>
    public class IPTC
    {
        [Iptc(PropertyId = "{ushort=256}")]
        public uint? ImageWidth { get; set; }
        
        [Iptc(PropertyId = "{ushort=257}")]
        public uint? ImageLength { get; set; }

        [Iptc(PropertyId = "{ushort=258}")]
        public ushort[] BitsPerSample { get; set; }

        [Iptc(PropertyId = "{ushort=259}")]
        public ushort? Compression { get; set; }

        [Iptc(PropertyId = "{ushort=262}")]
        public ushort? PhotometricInterpretation { get; set; }

        [Iptc(PropertyId = "{ushort=274}")]
        public ushort? Orientation { get; set; }

        [Iptc(PropertyId = "{ushort=277}")]
        public ushort? SamplesPerPixel { get; set; }

        [Iptc(PropertyId = "{ushort=284}")]
        public ushort? PlanarConfiguration { get; set; }

        [Iptc(PropertyId = "{ushort=530}")]
        public XmpClosedChoiceOfSeqInteger YCbCrSubSampling { get; set; }

        [Iptc(PropertyId = "{ushort=531}")]
        public ushort? YCbCrPositioning { get; set; }

        [Iptc(PropertyId = "{ushort=282}")]
        public ulong? XResolution { get; set; }
        
        [Iptc(PropertyId = "{ushort=283}")]
        public ulong? YResolution { get; set; }

        [Iptc(PropertyId = "{ushort=296}")]
        public ushort? ResolutionUnit { get; set; }

        [Iptc(PropertyId = "{ushort=301}")]
        public XmpSeq<XmpInteger> TransferFunction { get; set; }

        [Iptc(PropertyId = "{ushort=318}")]
        public XmpSeq<XmpRational> WhitePoint { get; set; }

        [Iptc(PropertyId = "{ushort=319}")]
        public XmpSeq<XmpRational> PrimaryChromaticities { get; set; }

        [Iptc(PropertyId = "{ushort=529}")]
        public XmpSeq<XmpRational> YCbCrCoefficients { get; set; }

        [Iptc(PropertyId = "{ushort=532}")]
        public XmpSeq<XmpRational> ReferenceBlackWhite { get; set; }

        [Iptc(PropertyId = "{ushort=306}")]
        public string DateTime { get; set; }

        [Iptc(PropertyId = "{ushort=270}")]
        public string ImageDescription { get; set; }

        [Iptc(PropertyId = "{ushort=271}")]
        public string Make { get; set; }

        [Iptc(PropertyId = "{ushort=272}")]
        public string Model { get; set; }

        [Iptc(PropertyId = "{ushort=305}")]
        public string Software { get; set; }

        [Iptc(PropertyId = "{ushort=315}")]
        public string Artist { get; set; }

        [Iptc(PropertyId = "{ushort=33432}")]
        public string Copyright { get; set; }

        /// <summary>
        /// Filled only when the query for this tag returns a nested BitmapMetadata object. A value
        /// of any other type makes SetValue throw, and the value is kept in _otherProperties
        /// instead.
        /// </summary>
        [Iptc(PropertyId = "{ushort=700}")]
        public BitmapMetadata XMP { get; set; }

        /// <summary>
        /// Returns null when nothing matches, and Read treats that as an unknown tag.
        /// </summary>
        private System.Reflection.PropertyInfo FindProperty(string propId)
        {
            // A name match is tried first and is case-sensitive. A query name equal to a public
            // property name binds without the attribute scan.
            System.Reflection.PropertyInfo propInfo = GetType().GetProperty(propId);
            if (propInfo == null)
            {
                foreach (System.Reflection.PropertyInfo prop in GetType().GetProperties())
                {
                    IptcAttribute att = prop.GetCustomAttributes(false).OfType<IptcAttribute>().FirstOrDefault();
                    // This is an exact string comparison, so "{ushort=256}" matches only that
                    // exact spelling. The first property found in reflection order wins.
                    if (att != null && att.PropertyId == propId)
                    {
                        propInfo = prop;
                        break;
                    }
                }
            }

            return propInfo;
        }

        /// <summary>
        /// Leaves the instance unchanged when no IFD block can be reached. That includes a null
        /// argument, because the resulting exception is caught below.
        /// </summary>
        public void Read(BitmapMetadata metadata)
        {
            try
            {
                if (metadata.Format != "ifd")
                {

                    // The "as" cast turns a non-metadata result into null, and a failing query is
                    // caught. Both cases end in the early return below.
                    metadata = metadata.GetQuery("/ifd") as BitmapMetadata;
                }
            } catch(Exception)
            {
                metadata = null;
            }
            // The format is checked again because the "/ifd" query result is not guaranteed to be
            // an IFD block.
            if (metadata == null || metadata.Format != "ifd")
            {
                return;
            }

            // Enumerating BitmapMetadata yields query names such as "/{ushort=256}". Substring(1)
            // turns that into "{ushort=256}" for FindProperty.
            foreach (var prop in metadata)
            {
                var propInfo = FindProperty(prop.Substring(1));
                var value = metadata.GetQuery(prop);

                if (propInfo != null)
                {
                    try
                    {
                        // Throws ArgumentException when the value's runtime type cannot be
                        // assigned to the property type. A null value clears a nullable property.
                        propInfo.SetValue(this, value);
                    } catch(Exception)
                    {
                        // A query name that appears again replaces the earlier leftover value
                        // instead of ending the read.
                        _otherProperties[prop] = value;
                    }
                }
                else
                {
                    // Unknown tags are stored under the full query name, slash included.
                    _otherProperties[prop] = value;
                }
            }
        }

#region Non Xml Tags
        /// <summary>
        /// Holds what Read could not place on a property. Entries persist across Read calls on the
        /// same instance.
        /// </summary>
        Dictionary<string, object> _otherProperties = new Dictionary<string, object>();
        #endregion
    }

    /// <summary>
    /// IPTC's FindProperty checks only this attribute type.
    /// </summary>
    public class IptcAttribute : Attribute
    {
        public string PropertyId { get; set; }
    }
}
