/*
 * Reads GPS tags from JPEG or TIFF bitmap metadata through query paths built once from the tag
 * enum. The static constructor builds, for every GPSTagCodes value, a pair of paths (an IFD GPS
 * entry and an XMP exif entry) in each of two static lists. Each instance picks the list for its
 * format, and the tag-based accessors index it by the tag's integer value and pass the pair to the
 * base query methods. Typed properties then convert raw values: rationals to double, three-element
 * rational arrays to a time of day or decimal degrees, and one-character strings to enums.
 */
using SolneVo.Mathematics.Geolocation;
using System.Collections.Generic;

using System.Globalization;
using System.Runtime.InteropServices.ComTypes;

namespace System.Windows.Media.Imaging
{
    public sealed class GPSMetadata : BaseMetadata
    {
        /// <summary>
        /// Built once in the static constructor and shared by every instance; element n holds the
        /// path pair for the tag at position n in the enum's value order.
        /// </summary>
        private static List<string[]> JPGQueries;
        private static List<string[]> TIFFQueries;
        private List<string[]> Queries;
        static GPSMetadata()
        {
            JPGQueries = new List<string[]>();
            TIFFQueries = new List<string[]>();

            // Enum.GetValues yields the tags sorted by value, so a list position equals a tag's
            // integer value only while GPSTagCodes runs 0, 1, 2 and so on without gaps; the index
            // lookups below rely on this.
            foreach (GPSTagCodes t in Enum.GetValues(typeof(GPSTagCodes)))
            {
                // The doubled braces are escapes, so a tag with value 2 gives /ifd/gps/{ushort=2};
                // the XMP path uses the member name, such as /xmp/exif:GPSLatitude.
                string jpgquery = $"/ifd/gps/{{ushort={(int)t}}}";
                string tiffquery = $"/xmp/exif:{t}";

                // For JPEG the IFD path gets the /app1 prefix and comes first, and the XMP path is
                // used as is.
                JPGQueries.Add(new string[] { "/app1" + jpgquery, tiffquery });
                // For TIFF the IFD path comes first without the /app1 prefix, and the XMP path is
                // placed under /ifd/.
                TIFFQueries.Add(new string[] { jpgquery, "/ifd/" + tiffquery });
            }
        }
        /// <summary>
        /// Returns null for any format other than jpg or tiff, so callers must check the result;
        /// both accepted formats construct alike, and the private constructor chooses the path
        /// list.
        /// </summary>
        public static GPSMetadata? Create(BitmapMetadata metadata)
        {
            switch (metadata.Format)
            {
                case "jpg":
                    return new GPSMetadata(metadata);
                case "tiff":
                    return new GPSMetadata(metadata);
                default:
                    return null;
            }
        }
        /// <summary>
        /// Looks up the tag's path pair and returns whatever the base query yields, with no
        /// conversion.
        /// </summary>
        public object GetQuery(GPSTagCodes tc)
        {
            return GetQuery(Queries[((int)tc)]);
        }
        public bool ContainsQuery(GPSTagCodes tc)
        {
            return ContainsQuery(Queries[((int)tc)]);
        }

        public void RemoveQuery(GPSTagCodes tc)
        {
            RemoveQuery(Queries[((int)tc)]);
        }
        public void SetQuery(GPSTagCodes tc, object value)
        {
            SetQuery(Queries[((int)tc)], value);
        }
        /// <summary>
        /// Converts a single rational stored as ulong or long through the Rational conversions; a
        /// missing value or any other type gives null rather than 0.
        /// </summary>
        public double? GetRational(GPSTagCodes tc)
        {
            var value = GetQuery(tc);
            if (value is ulong)
            {
                var uval = (ulong)value;
                var r = (Rational)uval;
                return r.ToDouble();
            }
            else if (value is long)
            {
                var lval = (long)value;
                var r = (Rational)lval;
                return r.ToDouble();
            }
            return null;
        }
        /// <summary>
        /// Only an array of exactly three rationals (hours, minutes, seconds) is accepted. Each
        /// part is truncated to int, so 14, 30 and 15.5 become 14:30:15; any other shape gives
        /// null.
        /// </summary>
        public TimeSpan? GetTimeSpan(GPSTagCodes tc)
        {
            var value = GetQuery(tc);
            {
                if (value is ulong[] uarr)
                {
                    if (uarr.Length == 3)
                    {
                        var hours = (Rational)uarr[0];
                        var minutes = (Rational)uarr[1];
                        var seconds = (Rational)uarr[2];
                        return new TimeSpan((int)hours.ToDouble(), (int)minutes.ToDouble(), (int)seconds.ToDouble());
                    }
                }
                else if (value is long[] larr)
                {
                    if (larr.Length == 3)
                    {
                        var hours = (Rational)larr[0];
                        var minutes = (Rational)larr[1];
                        var seconds = (Rational)larr[2];
                        return new TimeSpan((int)hours.ToDouble(), (int)minutes.ToDouble(), (int)seconds.ToDouble());
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Degrees, minutes and seconds become decimal degrees: 40, 26 and 46 give 40 + 26/60 +
        /// 46/3600 ≈ 40.4461. The sign comes from the degrees alone, and the separate reference
        /// tags are not applied here.
        /// </summary>
        public GPSCoordinates? GetGPSCoordinates(GPSTagCodes tc)
        {
            var value = GetQuery(tc);
            if (value is ulong[] uarr)
            {
                if (uarr.Length == 3)
                {
                    var degrees = (Rational)uarr[0];
                    var minutes = (Rational)uarr[1];
                    var seconds = (Rational)uarr[2];
                    // Math.Abs makes minutes and seconds add to the magnitude before the sign is
                    // restored, so -40, 26, 46 gives ≈ -40.4461 rather than -39.5539.
                    var gps = (degrees.ToDouble() < 0 ? -1 : 1) * (Math.Abs(degrees.ToDouble()) + minutes.ToDouble() / 60.0 + seconds.ToDouble() / 3600.0);
                    return new GPSCoordinates(gps);
                }
            }
            else if (value is long[] larr)
            {
                if (larr.Length == 3)
                {
                    var degrees = (Rational)larr[0];
                    var minutes = (Rational)larr[1];
                    var seconds = (Rational)larr[2];
                    var gps = (degrees.ToDouble() < 0 ? -1 : 1) * (Math.Abs(degrees.ToDouble()) + minutes.ToDouble() / 60.0 + seconds.ToDouble() / 3600.0);
                    return new GPSCoordinates(gps);
                }
            }
            return null;
        }

        /// <summary>
        /// Any format other than jpg takes the TIFF list; Create reaches this only for jpg or tiff.
        /// </summary>
        private GPSMetadata(BitmapMetadata metadata) : base(metadata)
        {
            Queries = metadata.Format == "jpg" ? JPGQueries : TIFFQueries;
        }

        public double? Altitude => GetRational(GPSTagCodes.GPSAltitude);
        public GPSAltitudeRef? AltitudeRef
        {
            get
            {
                // The byte is converted without checking it against the defined GPSAltitudeRef
                // values, so an unknown byte still yields an enum value.
                var value = GetQuery(GPSTagCodes.GPSAltitudeRef);
                if (value is byte bval)
                {
                    return (GPSAltitudeRef)(Enum.ToObject(typeof(GPSAltitudeRef), bval));
                }
                return null;
            }
        }
        public object AreaInformation => GetQuery(GPSTagCodes.GPSAreaInformation);
        public DateTime? DateStamp
        {
            get
            {
                // Expects year, month and day separated by colons; a string that does not parse,
                // or a value that is not a string, gives null.
                if (GetQuery(GPSTagCodes.GPSDateStamp) is string svalue)
                {
                    if (DateTime.TryParseExact(svalue, "yyyy:MM:dd", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var res))
                    {
                        return res;
                    }
                }
                return null;
            }
        }
        public double? DestBearing => GetRational(GPSTagCodes.GPSDestBearing);
        /// <summary>
        /// Reference tags are strings whose first character's code becomes the enum value, so "T"
        /// maps to 84; a missing or empty string falls back to TrueDirection.
        /// </summary>
        public GPSDirectionRef DestBearingRef => GetQuery(GPSTagCodes.GPSDestBearingRef) is string svalue && svalue.Length >= 1 ? 
            (GPSDirectionRef)Enum.ToObject(typeof(GPSDirectionRef), (ushort)svalue[0]) : GPSDirectionRef.TrueDirection;
        public double? DestDistance => GetRational(GPSTagCodes.GPSDestDistance);
        public GPSDistanceRef DestDistanceRef => GetQuery(GPSTagCodes.GPSDestDistanceRef) is string svalue && svalue.Length >= 1 ? 
            (GPSDistanceRef)Enum.ToObject(typeof(GPSDistanceRef), (ushort)svalue[0]) : GPSDistanceRef.Kilometers;
        public GPSCoordinates? DestLatitude => GetGPSCoordinates(GPSTagCodes.GPSDestLatitude);
        /// <summary>
        /// This, DestLongitudeRef and LatitudeRef return null when the tag is absent, whereas
        /// LongitudeRef falls back to East.
        /// </summary>
        public GPSLatitudeRef? DestLatitudeRef => GetQuery(GPSTagCodes.GPSDestLatitudeRef) is string svalue && svalue.Length >= 1 ?
            (GPSLatitudeRef?)Enum.ToObject(typeof(GPSLatitudeRef), (ushort)svalue[0]) : null;
        public GPSCoordinates? DestLongitude => GetGPSCoordinates(GPSTagCodes.GPSDestLongitude);
        public GPSLongitudeRef? DestLongitudeRef => GetQuery(GPSTagCodes.GPSDestLongitudeRef) is string svalue && svalue.Length >= 1 ? 
            (GPSLongitudeRef)Enum.ToObject(typeof(GPSLongitudeRef), (ushort)svalue[0]) : null;

        public GPSDifferential? Differential => GetQuery(GPSTagCodes.GPSDifferential) is ushort usvalue ?
            (GPSDifferential)Enum.ToObject(typeof(GPSDifferential), usvalue) : null;
        public double? DOP => GetRational(GPSTagCodes.GPSDOP);
        public double? ImgDirection => GetRational(GPSTagCodes.GPSImgDirection);
        public GPSDirectionRef ImgDirectionRef => GetQuery(GPSTagCodes.GPSImgDirectionRef) is string svalue && svalue.Length >= 1 ? 
            (GPSDirectionRef)Enum.ToObject(typeof(GPSDirectionRef), (ushort)svalue[0]) : GPSDirectionRef.TrueDirection;
        public GPSCoordinates? Latitude => GetGPSCoordinates(GPSTagCodes.GPSLatitude);
        public GPSLatitudeRef? LatitudeRef => GetQuery(GPSTagCodes.GPSLatitudeRef) is string svalue && svalue.Length >= 1 ?
            (GPSLatitudeRef)Enum.ToObject(typeof(GPSLatitudeRef), (ushort)svalue[0]) : null;
        public GPSCoordinates? Longitude => GetGPSCoordinates(GPSTagCodes.GPSLongitude);
        public GPSLongitudeRef LongitudeRef => GetQuery(GPSTagCodes.GPSLongitudeRef) is string svalue && svalue.Length >= 1 ? 
            (GPSLongitudeRef)Enum.ToObject(typeof(GPSLongitudeRef), (ushort)svalue[0]) : GPSLongitudeRef.East;
        public TimeSpan? TimeStamp => GetTimeSpan(GPSTagCodes.GPSTimeStamp);
        /// <summary>
        /// Needs both TimeStamp and DateStamp; if either is null the result is null, otherwise the
        /// time of day is added to the parsed date.
        /// </summary>
        public DateTime? Date
        {
            get
            {
                var ts = TimeStamp;
                if (ts != null)
                {
                    var ds = DateStamp;
                    if (ds != null)
                    {
                        var date_stamp = ds;
                        var time_stamp = ts;
                        return date_stamp + time_stamp;
                    }
                }
                return null;
            }
        }
        public string? MapDatum => GetQuery(GPSTagCodes.GPSMapDatum) is string svalue ? svalue : null;
        public GPSMeasureMode? MeasureMode => GetQuery(GPSTagCodes.GPSMeasureMode) is string svalue && svalue.Length >= 1 ? 
            (GPSMeasureMode)Enum.ToObject(typeof(GPSMeasureMode), (ushort)svalue[0]) : null;
        public object? ProcessingMethod => GetQuery(GPSTagCodes.GPSProcessingMethod);
        public string? Satellites => GetQuery(GPSTagCodes.GPSSatellites) as string;
        public double? Speed => GetRational(GPSTagCodes.GPSSpeed);
        public GPSSpeedRef SpeedRef => GetQuery(GPSTagCodes.GPSSpeedRef) is string svalue && svalue.Length >= 1 ? 
            (GPSSpeedRef)Enum.ToObject(typeof(GPSSpeedRef), (ushort)svalue[0]) : GPSSpeedRef.KilometersPerHour;
        public GPSStatus? Status => GetQuery(GPSTagCodes.GPSStatus) is string svalue && svalue.Length >= 1 ? 
            (GPSStatus)Enum.ToObject(typeof(GPSStatus), (ushort)svalue[0]) : null;
        public double? Track => GetRational(GPSTagCodes.GPSTrack);
        public GPSDirectionRef TrackRef => GetQuery(GPSTagCodes.GPSTrackRef) is string svalue && svalue.Length >= 1 ?
            (GPSDirectionRef)Enum.ToObject(typeof(GPSDirectionRef), (ushort)svalue[0]) : GPSDirectionRef.TrueDirection;
        public Version? VersionID
        {
            get
            {
                if (GetQuery(GPSTagCodes.GPSVersionID) is byte[] carr)
                {
                    return new Version((int)carr[0], (int)carr[1], (int)carr[2], (int)carr[3]);
                }
                return null;
            }
        }

        public double? HPositioningError => GetRational(GPSTagCodes.GPSHPositioningError);
    }
}
