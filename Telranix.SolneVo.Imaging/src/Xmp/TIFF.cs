/*
 * Maps the entries of a TIFF IFD metadata block onto typed properties through WPF's BitmapMetadata
 * queries. Read moves to the "/ifd" block when needed and walks that block's query names. For each
 * name, it asks FindProperty for a property whose name, or whose Tiff attribute tag, equals the
 * query name without its slash. It then sets the value by reflection. Entries without a property,
 * and values the property type rejects, go into _otherProperties. The properties in the children
 * region are typed BitmapMetadata, so they take a value only when the query returns a nested
 * metadata block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Every property starts null. After a Read, it holds the last value assigned for its tag.
    /// </summary>
    public class TIFF
    {
        [Tiff(PropertyId = "{ushort=256}")]
        public uint? ImageWidth { get; set; }
        
        [Tiff(PropertyId = "{ushort=257}")]
        public uint? ImageLength { get; set; }

        [Tiff(PropertyId = "{ushort=258}")]
        public ushort[] BitsPerSample { get; set; }

        [Tiff(PropertyId = "{ushort=259}")]
        public ushort? Compression { get; set; }

        [Tiff(PropertyId = "{ushort=262}")]
        public ushort? PhotometricInterpretation { get; set; }

        [Tiff(PropertyId = "{ushort=274}")]
        public ushort? Orientation { get; set; }

        [Tiff(PropertyId = "{ushort=277}")]
        public ushort? SamplesPerPixel { get; set; }

        [Tiff(PropertyId = "{ushort=284}")]
        public ushort? PlanarConfiguration { get; set; }

        [Tiff(PropertyId = "{ushort=530}")]
        public XmpClosedChoiceOfSeqInteger YCbCrSubSampling { get; set; }

        [Tiff(PropertyId = "{ushort=531}")]
        public ushort? YCbCrPositioning { get; set; }

        [Tiff(PropertyId = "{ushort=282}")]
        public ulong? XResolution { get; set; }
        
        [Tiff(PropertyId = "{ushort=283}")]
        public ulong? YResolution { get; set; }

        [Tiff(PropertyId = "{ushort=296}")]
        public ushort? ResolutionUnit { get; set; }

        [Tiff(PropertyId = "{ushort=301}")]
        public XmpSeq<XmpInteger> TransferFunction { get; set; }

        [Tiff(PropertyId = "{ushort=318}")]
        public XmpSeq<XmpRational> WhitePoint { get; set; }

        [Tiff(PropertyId = "{ushort=319}")]
        public XmpSeq<XmpRational> PrimaryChromaticities { get; set; }

        [Tiff(PropertyId = "{ushort=529}")]
        public XmpSeq<XmpRational> YCbCrCoefficients { get; set; }

        [Tiff(PropertyId = "{ushort=532}")]
        public XmpSeq<XmpRational> ReferenceBlackWhite { get; set; }

        [Tiff(PropertyId = "{ushort=306}")]
        public string DateTime { get; set; }

        [Tiff(PropertyId = "{ushort=270}")]
        public string ImageDescription { get; set; }

        [Tiff(PropertyId = "{ushort=271}")]
        public string Make { get; set; }

        [Tiff(PropertyId = "{ushort=272}")]
        public string Model { get; set; }

        [Tiff(PropertyId = "{ushort=305}")]
        public string Software { get; set; }

        [Tiff(PropertyId = "{ushort=315}")]
        public string Artist { get; set; }

        [Tiff(PropertyId = "{ushort=33432}")]
        public string Copyright { get; set; }

        #region children

        /// <summary>
        /// A child is assigned only when GetQuery yields a BitmapMetadata. A plain value for the
        /// same tag makes SetValue fail and goes to _otherProperties.
        /// </summary>
        [Tiff(PropertyId = "{ushort=700}")]
        public BitmapMetadata XMP { get; set; }

        /// <summary>
        /// Despite the shared name, this property stores the raw nested block rather than an
        /// instance of the IPTC class.
        /// </summary>
        [Tiff(PropertyId = "{ushort=33723}")]
        public BitmapMetadata IPTC { get; set; }

        [Tiff(PropertyId = "{ushort=34377}")]
        public BitmapMetadata PSIR { get; set; }

        [Tiff(PropertyId = "{ushort=34665}")]
        public BitmapMetadata Exif { get; set; }

        [Tiff(PropertyId = "{ushort=34853}")]
        public BitmapMetadata GPS { get; set; }
        #endregion

        /// <summary>
        /// Takes a query name with its slash already removed. Returns null when no property
        /// matches.
        /// </summary>
        private System.Reflection.PropertyInfo FindProperty(string propId)
        {
            // Default binding is used, so the name lookup is case-sensitive and finds only public
            // properties.
            System.Reflection.PropertyInfo propInfo = GetType().GetProperty(propId);
            if (propInfo == null)
            {
                foreach (System.Reflection.PropertyInfo prop in GetType().GetProperties())
                {
                    // Only TiffAttribute is considered here, even though the tag strings look the
                    // same as IptcAttribute values.
                    TiffAttribute att = prop.GetCustomAttributes(false).OfType<TiffAttribute>().FirstOrDefault();
                    // The comparison is exact. The first property in reflection order with an
                    // equal tag string is returned.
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
        /// Returns without changes if no IFD block is reachable. A null argument throws inside the
        /// try, is caught, and takes that same path.
        /// </summary>
        public void Read(BitmapMetadata metadata)
        {
            try
            {
                if (metadata.Format != "ifd")
                {

                    // A result that is not a BitmapMetadata becomes null through the "as" cast.
                    metadata = metadata.GetQuery("/ifd") as BitmapMetadata;
                }
            } catch(Exception)
            {
                metadata = null;
            }
            // The format is checked again because the "/ifd" lookup may return a block of another
            // format.
            if (metadata == null || metadata.Format != "ifd")
            {
                return;
            }

            foreach (var prop in metadata)
            {
                // For example, "/{ushort=34665}" becomes "{ushort=34665}", which matches the Exif
                // property's attribute.
                var propInfo = FindProperty(prop.Substring(1));
                var value = metadata.GetQuery(prop);

                if (propInfo != null)
                {
                    try
                    {
                        // Reflection does not convert between unrelated types, so a value of the
                        // wrong runtime type throws here.
                        propInfo.SetValue(this, value);
                    } catch(Exception)
                    {
                        // A key already present is overwritten, so reading the same block twice
                        // into one instance keeps the latest value here or below.
                        _otherProperties[prop] = value;
                    }
                }
                else
                {
                    // Tags with no property are kept under their full query name, so "/" stays in
                    // the key.
                    _otherProperties[prop] = value;
                }
            }
        }

#region NonXmlTags
        /// <summary>
        /// Collects unplaced values and is never cleared by Read.
        /// </summary>
        Dictionary<string, object> _otherProperties = new Dictionary<string, object>();
        #endregion
    }

    /// <summary>
    /// Read only by TIFF's FindProperty, which compares PropertyId against query names with their
    /// slash removed.
    /// </summary>
    public class TiffAttribute : Attribute
    {
        public string PropertyId { get; set; }
    }
}
