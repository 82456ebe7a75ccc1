/*
 * Exposes photo metadata from a WPF BitmapMetadata as typed values with descriptions. Each public
 * property passes a System.Photo query path to GetCachedMetadataProperty. On the first read of a
 * path, that method calls GetMetadataProperty and stores the result in a dictionary keyed by the
 * path, so later reads return the same object without a new query. GetMetadataProperty queries the
 * wrapped metadata and turns a FILETIME result into a UTC DateTime. It then casts the result to
 * the property's type, using the type's default when the cast fails, and pairs it with a localized
 * description found from the third path segment.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging;
public class EXIF
{
    /// <summary>
    /// Maps each query path to its MetadataProperty&lt;T&gt;, stored as object because each path
    /// uses its own type argument. An entry is never refreshed, even when its Value is null, so a
    /// later change to Metadata is not seen for a path that has already been read.
    /// </summary>
    private Dictionary<string, object> MetadataPropertyDic;
    /// <summary>
    /// The metadata source for every query. It is only queried lazily, when a property or
    /// UpdateComplexProperties first needs it.
    /// </summary>
    private BitmapMetadata Metadata;
    /// <summary>
    /// Holds the ExifTag entries added in the constructor; UpdateComplexProperties takes one such
    /// tag and queries its QueryString.
    /// </summary>
    private List<ExifTag> Tags;
    /// <summary>
    /// Each getter works the same way: the first access runs a metadata query, and every later
    /// access returns the cached MetadataProperty instance for that path.
    /// </summary>
    public MetadataProperty<double?> Aperture => GetCachedMetadataProperty<double?>("System.Photo.Aperture");
    public MetadataProperty<string> CameraManufacturer => GetCachedMetadataProperty<string>("System.Photo.CameraManufacturer");
    public MetadataProperty<string> CameraModel => GetCachedMetadataProperty<string>("System.Photo.CameraModel");
    public MetadataProperty<string> CameraSerialNumber => GetCachedMetadataProperty<string>("System.Photo.CameraSerialNumber");
    /// <summary>
    /// The query usually yields a FILETIME here, which GetMetadataProperty converts to a UTC
    /// DateTime before the cast to DateTime? is tried.
    /// </summary>
    public MetadataProperty<DateTime?> DateTaken => GetCachedMetadataProperty<DateTime?>("System.Photo.DateTaken");
    public MetadataProperty<string> EXIFVersion => GetCachedMetadataProperty<string>("System.Photo.EXIFVersion");
    public MetadataProperty<double?> ExposureBias => GetCachedMetadataProperty<double?>("System.Photo.ExposureBias");
    public MetadataProperty<double?> ExposureIndex => GetCachedMetadataProperty<double?>("System.Photo.ExposureIndex");
    /// <summary>
    /// The numerator and denominator are read as separate paths, and Aperture is read from its own
    /// path; nothing in this class divides one by the other.
    /// </summary>
    public MetadataProperty<uint?> ApertureDenominator => GetCachedMetadataProperty<uint?>("System.Photo.ApertureDenominator");
    public MetadataProperty<uint?> ApertureNumerator => GetCachedMetadataProperty<uint?>("System.Photo.ApertureNumerator");
    public MetadataProperty<int?> ExposureBiasDenominator => GetCachedMetadataProperty<int?>("System.Photo.ExposureBiasDenominator");
    public MetadataProperty<int?> ExposureBiasNumerator => GetCachedMetadataProperty<int?>("System.Photo.ExposureBiasNumerator");
    public MetadataProperty<double?> Brightness => GetCachedMetadataProperty<double?>("System.Photo.Brightness");
    public MetadataProperty<uint?> BrightnessDenominator => GetCachedMetadataProperty<uint?>("System.Photo.BrightnessDenominator");
    public MetadataProperty<uint?> BrightnessNumerator => GetCachedMetadataProperty<uint?>("System.Photo.BrightnessNumerator");
    public MetadataProperty<ushort?> Contrast => GetCachedMetadataProperty<ushort?>("System.Photo.Contrast");
    public MetadataProperty<string> ContrastText => GetCachedMetadataProperty<string>("System.Photo.ContrastText");
    public MetadataProperty<double?> DigitalZoom => GetCachedMetadataProperty<double?>("System.Photo.DigitalZoom");
    public MetadataProperty<uint?> DigitalZoomDenominator => GetCachedMetadataProperty<uint?>("System.Photo.DigitalZoomDenominator");
    public MetadataProperty<uint?> DigitalZoomNumerator => GetCachedMetadataProperty<uint?>("System.Photo.DigitalZoomNumerator");
    public MetadataProperty<uint?> ExposureIndexDenominator => GetCachedMetadataProperty<uint?>("System.Photo.ExposureIndexDenominator");
    public MetadataProperty<uint?> ExposureIndexNumerator => GetCachedMetadataProperty<uint?>("System.Photo.ExposureIndexNumerator");
    /// <summary>
    /// Array-typed properties get a value only when the stored object is itself a string[]; any
    /// other object makes the cast fail, and Value is null.
    /// </summary>
    public MetadataProperty<string[]> Event => GetCachedMetadataProperty<string[]>("System.Photo.Event");
    /// <summary>
    /// The value is unboxed straight to the nullable enum, so a stored number that cannot be
    /// unboxed to it leaves Value null rather than throwing.
    /// </summary>
    public MetadataProperty<ExifExposureProgram?> ExposureProgram => GetCachedMetadataProperty<ExifExposureProgram?>("System.Photo.ExposureProgram");
    public MetadataProperty<string> ExposureProgramText => GetCachedMetadataProperty<string>("System.Photo.ExposureProgramText");
    public MetadataProperty<double?> ExposureTime => GetCachedMetadataProperty<double?>("System.Photo.ExposureTime");
    public MetadataProperty<uint?> ExposureTimeDenominator => GetCachedMetadataProperty<uint?>("System.Photo.ExposureTimeDenominator");
    public MetadataProperty<uint?> ExposureTimeNumerator => GetCachedMetadataProperty<uint?>("System.Photo.ExposureTimeNumerator");
    public MetadataProperty<ushort?> Flash => GetCachedMetadataProperty<ushort?>("System.Photo.Flash");
    public MetadataProperty<double?> FlashEnergy => GetCachedMetadataProperty<double?>("System.Photo.FlashEnergy");
    public MetadataProperty<uint?> FlashEnergyDenominator => GetCachedMetadataProperty<uint?>("System.Photo.FlashEnergyDenominator");
    public MetadataProperty<uint?> FlashEnergyNumerator => GetCachedMetadataProperty<uint?>("System.Photo.FlashEnergyNumerator");
    public MetadataProperty<string> FlashManufacturer => GetCachedMetadataProperty<string>("System.Photo.FlashManufacturer");
    public MetadataProperty<string> FlashModel => GetCachedMetadataProperty<string>("System.Photo.FlashModel");
    public MetadataProperty<string> FlashText => GetCachedMetadataProperty<string>("System.Photo.FlashText");
    public MetadataProperty<double?> FNumber => GetCachedMetadataProperty<double?>("System.Photo.FNumber");
    public MetadataProperty<uint?> FNumberDenominator => GetCachedMetadataProperty<uint?>("System.Photo.FNumberDenominator");
    public MetadataProperty<uint?> FNumberNumerator => GetCachedMetadataProperty<uint?>("System.Photo.FNumberNumerator");
    public MetadataProperty<double?> FocalLength => GetCachedMetadataProperty<double?>("System.Photo.FocalLength");
    public MetadataProperty<uint?> FocalLengthDenominator => GetCachedMetadataProperty<uint?>("System.Photo.FocalLengthDenominator");
    public MetadataProperty<ushort?> FocalLengthInFilm => GetCachedMetadataProperty<ushort?>("System.Photo.FocalLengthInFilm");
    public MetadataProperty<uint?> FocalLengthNumerator => GetCachedMetadataProperty<uint?>("System.Photo.FocalLengthNumerator");
    public MetadataProperty<double?> FocalPlaneXResolution => GetCachedMetadataProperty<double?>("System.Photo.FocalPlaneXResolution");
    public MetadataProperty<uint?> FocalPlaneXResolutionDenominator => GetCachedMetadataProperty<uint?>("System.Photo.FocalPlaneXResolutionDenominator");
    public MetadataProperty<uint?> FocalPlaneXResolutionNumerator => GetCachedMetadataProperty<uint?>("System.Photo.FocalPlaneXResolutionNumerator");
    public MetadataProperty<double?> FocalPlaneYResolution => GetCachedMetadataProperty<double?>("System.Photo.FocalPlaneYResolution");
    public MetadataProperty<uint?> FocalPlaneYResolutionDenominator => GetCachedMetadataProperty<uint?>("System.Photo.FocalPlaneYResolutionDenominator");
    public MetadataProperty<uint?> FocalPlaneYResolutionNumerator => GetCachedMetadataProperty<uint?>("System.Photo.FocalPlaneYResolutionNumerator");
    public MetadataProperty<double?> GainControl => GetCachedMetadataProperty<double?>("System.Photo.GainControl");
    public MetadataProperty<uint?> GainControlDenominator => GetCachedMetadataProperty<uint?>("System.Photo.GainControlDenominator");
    public MetadataProperty<uint?> GainControlNumerator => GetCachedMetadataProperty<uint?>("System.Photo.GainControlNumerator");
    public MetadataProperty<string> GainControlText => GetCachedMetadataProperty<string>("System.Photo.GainControlText");
    public MetadataProperty<ushort?> ISOSpeed => GetCachedMetadataProperty<ushort?>("System.Photo.ISOSpeed");
    public MetadataProperty<string> LensManufacturer => GetCachedMetadataProperty<string>("System.Photo.LensManufacturer");
    public MetadataProperty<string> LensModel => GetCachedMetadataProperty<string>("System.Photo.LensModel");
    public MetadataProperty<uint?> LightSource => GetCachedMetadataProperty<uint?>("System.Photo.LightSource");
    /// <summary>
    /// MakerNote is returned as the raw byte[] from the query, without any parsing, and is null
    /// when the stored object is not a byte array.
    /// </summary>
    public MetadataProperty<byte[]> MakerNote => GetCachedMetadataProperty<byte[]>("System.Photo.MakerNote");
    public MetadataProperty<ulong?> MakerNoteOffset => GetCachedMetadataProperty<ulong?>("System.Photo.MakerNoteOffset");
    public MetadataProperty<double?> MaxAperture => GetCachedMetadataProperty<double?>("System.Photo.MaxAperture");
    public MetadataProperty<uint?> MaxApertureDenominator => GetCachedMetadataProperty<uint?>("System.Photo.MaxApertureDenominator");
    public MetadataProperty<uint?> MaxApertureNumerator => GetCachedMetadataProperty<uint?>("System.Photo.MaxApertureNumerator");
    public MetadataProperty<ushort?> MeteringMode => GetCachedMetadataProperty<ushort?>("System.Photo.MeteringMode");
    public MetadataProperty<string> MeteringModeText => GetCachedMetadataProperty<string>("System.Photo.MeteringModeText");
    public MetadataProperty<ushort?> Orientation => GetCachedMetadataProperty<ushort?>("System.Photo.Orientation");
    public MetadataProperty<string> OrientationText => GetCachedMetadataProperty<string>("System.Photo.OrientationText");
    public MetadataProperty<string[]> PeopleNames => GetCachedMetadataProperty<string[]>("System.Photo.PeopleNames");
    public MetadataProperty<ushort?> PhotometricInterpretation => GetCachedMetadataProperty<ushort?>("System.Photo.PhotometricInterpretation");
    public MetadataProperty<string> PhotometricInterpretationText => GetCachedMetadataProperty<string>("System.Photo.PhotometricInterpretationText");
    public MetadataProperty<ushort?> ProgramMode => GetCachedMetadataProperty<ushort?>("System.Photo.ProgramMode");
    public MetadataProperty<string> ProgramModeText => GetCachedMetadataProperty<string>("System.Photo.ProgramModeText");
    public MetadataProperty<string> RelatedSoundFile => GetCachedMetadataProperty<string>("System.Photo.RelatedSoundFile");
    public MetadataProperty<ushort?> Saturation => GetCachedMetadataProperty<ushort?>("System.Photo.Saturation");
    public MetadataProperty<string> SaturationText => GetCachedMetadataProperty<string>("System.Photo.SaturationText");
    public MetadataProperty<ushort?> Sharpness => GetCachedMetadataProperty<ushort?>("System.Photo.Sharpness");
    public MetadataProperty<string> SharpnessText => GetCachedMetadataProperty<string>("System.Photo.SharpnessText");
    public MetadataProperty<double?> ShutterSpeed => GetCachedMetadataProperty<double?>("System.Photo.ShutterSpeed");
    public MetadataProperty<int?> ShutterSpeedDenominator => GetCachedMetadataProperty<int?>("System.Photo.ShutterSpeedDenominator");
    public MetadataProperty<int?> ShutterSpeedNumerator => GetCachedMetadataProperty<int?>("System.Photo.ShutterSpeedNumerator");
    public MetadataProperty<double?> SubjectDistance => GetCachedMetadataProperty<double?>("System.Photo.SubjectDistance");
    public MetadataProperty<uint?> SubjectDistanceDenominator => GetCachedMetadataProperty<uint?>("System.Photo.SubjectDistanceDenominator");
    public MetadataProperty<uint?> SubjectDistanceNumerator => GetCachedMetadataProperty<uint?>("System.Photo.SubjectDistanceNumerator");
    public MetadataProperty<string[]> TagViewAggregate => GetCachedMetadataProperty<string[]>("System.Photo.TagViewAggregate");
    public MetadataProperty<bool?> TranscodedForSync => GetCachedMetadataProperty<bool?>("System.Photo.TranscodedForSync");
    public MetadataProperty<ushort?> WhiteBalance => GetCachedMetadataProperty<ushort?>("System.Photo.WhiteBalance");
    public MetadataProperty<string> WhiteBalanceText => GetCachedMetadataProperty<string>("System.Photo.WhiteBalanceText");

    /// <summary>
    /// Only stores the metadata reference and sets up the collections; no query runs until a
    /// property is read.
    /// </summary>
    public EXIF(BitmapMetadata metadata)
    {
        MetadataPropertyDic = new Dictionary<string, object>();
        Tags = new List<ExifTag>();
        Metadata = metadata;
        // Only the name and type passed here are shown; the third argument is null for both
        // entries.
        Tags.Add(new ExifTag("Aperture", typeof(double?), null));
        Tags.Add(new ExifTag("FNumber", typeof(double?), null));
    }

    private void UpdateComplexProperties(ExifTag tag)
    {
        // Passes the tag's QueryString to SafeGetQuery on the wrapped metadata; the returned
        // object is not assigned anywhere.
        Metadata.SafeGetQuery(tag.QueryString);
    }

    /// <summary>
    /// Keyed by path alone, so asking for a cached path with a different type argument makes the
    /// 'as' cast give null rather than throwing.
    /// </summary>
    private MetadataProperty<PropertyType> GetCachedMetadataProperty<PropertyType>(string propertyPath)
    {
        if (!MetadataPropertyDic.ContainsKey(propertyPath))
        {
            MetadataPropertyDic.Add(propertyPath, GetMetadataProperty<PropertyType>(propertyPath));
        }
        return MetadataPropertyDic[propertyPath] as MetadataProperty<PropertyType>;
    }

    private MetadataProperty<PropertyType> GetMetadataProperty<PropertyType>(string propertyPath)
    {
        // Every property type used by this class is nullable or a reference type, so this default
        // is null.
        PropertyType value = default(PropertyType);

        object data = Metadata.SafeGetQuery(propertyPath);
        if (data is FILETIME)
        {
            FILETIME ft = (FILETIME)data;
            // FILETIME stores its 64-bit tick count as two int halves. The low half is cast to
            // uint so a negative int adds its unsigned value: high=1 and low=-1 give
            // (1<<32)+4294967295 = 8589934591, while adding -1 directly would give 4294967295.
            // FromFileTimeUtc reads the total as 100-nanosecond intervals since 1601-01-01 UTC.
            data = DateTime.FromFileTimeUtc(((long)ft.dwHighDateTime << 32) + (uint)ft.dwLowDateTime);
        }
        try
        {
            // This is an unbox when data is a boxed value, which needs the boxed type to match
            // exactly. A boxed ushort cast to uint? throws InvalidCastException, which the catch
            // turns into null. A null data unboxes to null for these nullable types.
            value = (PropertyType)data;
        }

        // some things will not convert, and will 
        // throw an exception, so we trap it
        // and assign null to the output
        catch (InvalidCastException)
        {
            value = default(PropertyType);
        }

        // Assumes at least three dot-separated segments. "System.Photo.FNumber" splits into three
        // parts, and index 2 is "FNumber".
        string[] parsedProperty = propertyPath.Split('.');

        // Looks up a resource key made of "EXIF_" plus the segment, such as "EXIF_FNumber", in
        // StringTable's current Culture; GetString returns null when the key is missing.
        string description = Properties.StringTable.ResourceManager.GetString("EXIF_" + parsedProperty[2], Properties.StringTable.Culture);
        // A new object is built on every uncached call. Value can be null while Description is
        // never null, because the raw segment name stands in for a missing resource string.
        return new MetadataProperty<PropertyType>()
        {
            Value = value,
            Description = description ?? parsedProperty[2]
        };
    }
}
