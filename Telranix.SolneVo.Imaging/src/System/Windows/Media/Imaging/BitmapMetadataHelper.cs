using Telranix.SolneVo.Imaging;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Runtime.InteropServices.ComTypes;

namespace System.Windows.Media.Imaging
{
    public class BitmapMetadataHelper : BaseMetadata
    {
        public BitmapMetadataHelper(BitmapMetadata metadata) : base(metadata) 
        { 
        }

        /// <summary>
        /// Serial number of camera. (rw)
        /// Write value is a string.
        /// Used for Canon, Nikon and Olympus.
        /// </summary>
        public string? CameraSerialNumber
        {
            get => GetQuery("System.Photo.CameraSerialNumber") as string;
            set => SetQuery("System.Photo.CameraSerialNumber", value);
        }

        /// <summary>
        /// Flash description. (rw)
        /// Write value is a string.
        /// Used for Canon and Nikon.
        /// </summary>
        public string? FlashText
        {
            get => GetQuery("System.Photo.FlashText") as string;
            set => SetQuery("System.Photo.FlashText", value);
        }

        /// <summary>
        /// Flash manufacturer name. (rw)
        /// Write value is a string.
        /// Used for Canon.
        /// </summary>
        public string? FlashManufacturer
        {
            get => GetQuery("System.Photo.FlashManufacturer") as string;
            set => SetQuery("System.Photo.FlashManufacturer", value);
        }

        /// <summary>
        /// Flash model name. (rw)
        /// Write value is a string.
        /// Used for Canon.
        /// </summary>
        public string? FlashModel
        {
            get => GetQuery("System.Photo.FlashModel") as string;
            set => SetQuery("System.Photo.FlashModel", value);
        }

        /// <summary>
        /// Orientation of image. (r)
        /// Read value is a ushort.
        /// Used for Canon, Nikon and Olympus.
        /// </summary>
        public PhotoOrientation Orientation
        {
            get
            {
                // Reads through _metadata directly rather than the inherited GetQuery.
                object metadataOrientation = _metadata.GetQuery("System.Photo.Orientation");
                if (metadataOrientation is ushort)
                {
                    ushort rawValue = (ushort)metadataOrientation;
                    // Raw values that are not defined in PhotoOrientation fall back to NORMAL
                    // instead of producing an undefined enum value.
                    if (Enum.IsDefined(typeof(PhotoOrientation), rawValue))
                    {
                        return (PhotoOrientation)Enum.ToObject(typeof(PhotoOrientation), rawValue);
                    }
                }
                return PhotoOrientation.PHOTO_ORIENTATION_NORMAL;
            }
        }

        /// <summary>
        /// Date taken. (rw)
        /// Write value is System.Runtime.InteropServices.ComTypes.FILETIME.
        /// In case this property is not defined, DateTimeOffset is initialized to MinValue.
        /// </summary>
        public DateTimeOffset DateTaken
        {
            get
            {
                if (_metadata.GetQuery("System.Photo.DateTaken") is FILETIME fileTime)
                {
                    // Rebuilds the 64-bit tick count from two 32-bit halves. The low half is cast
                    // to uint so a negative int does not sign-extend and corrupt the high bits.
                    return DateTimeOffset.FromFileTime(((long)fileTime.dwHighDateTime << 32) + (uint)fileTime.dwLowDateTime);
                }
                // default here is DateTimeOffset.MinValue, which marks an absent date.
                return default;
            }
            set
            {
                FILETIME fileTime = new()
                {
                    dwLowDateTime = unchecked((int)value.ToFileTime()),
                    dwHighDateTime = (int)((value.ToFileTime() >> 32) & 0xFFFFFFFF)
                };
                _metadata.SetQuery("System.Photo.DateTaken", fileTime);
            }
        }

        /// <summary>
        /// List of people names. (rw)
        /// Read value is System.Collections.ObjectModel.ReadOnlyCollection&lt;string&gt;.
        /// Write value is a string[].
        /// Used for Canon.
        /// </summary>
        public ReadOnlyCollection<string>? PeopleNames
        {
            get
            {
                // A read only succeeds when the stored value is a string array; any other type
                // gives null.
                if (GetQuery("System.Photo.PeopleNames") is string[] stringCollection)
                {
                    // Return it as a ReadOnlyCollection
                    return new ReadOnlyCollection<string>(stringCollection);
                }
                return null;
            }
            set
            {
                string[]? stringArray = null;

                // A null value is passed through as null, which clears the property. Otherwise the
                // collection is copied into a new array, because the write expects a string[].
                if (value is not null)
                {
                    // do a copy
                    stringArray = new string[value.Count];
                    value.CopyTo(stringArray, 0);
                }

                SetQuery("System.Photo.PeopleNames", stringArray);
            }
        }

        /// <summary>
        /// F number that was used when taking photo. (rw)
        /// Used for Canon, Nikon and Olympus.
        /// </summary>
        public double Aperture
        {
            get
            {
                // This pattern repeats below: a missing tag or a value of another type reads as 0,
                // so 0 cannot be told apart from "not set".
                if (GetQuery("System.Photo.Aperture") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.Aperture", value);
        }

        /// <summary>
        /// Focal length of camera lens. (rw)
        /// Used for Canon, Nikon and Olympus.
        /// </summary>
        public double FocalLength
        {
            get
            {
                if (GetQuery("System.Photo.FocalLength") is double rawValue)
                {
                    return rawValue;
                }
                return 0;               
            }
            set => SetQuery("System.Photo.FocalLength", value);
        }

        /// <summary>
        /// Focal length in 35mm format. (rw)
        /// Write value must be convertible to UInt16.
        /// Used for Fuji and Olympus.
        /// </summary>
        public int FocalLengthInFilm
        {
            get
            {
                // Only a boxed ushort matches here; a value of another type fails the pattern and
                // reads as 0.
                if (GetQuery("System.Photo.FocalLengthInFilm") is ushort rawValue)
                {
                    return Convert.ToInt32(rawValue, CultureInfo.InvariantCulture);
                }
                return 0;
            }
            // Throws OverflowException for values below 0 or above 65535.
            set => SetQuery("System.Photo.FocalLengthInFilm", Convert.ToUInt16(value, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Focal plane X resolution. (rw)
        /// Used for Fuji and Nikon.
        /// </summary>
        public double FocalPlaneXResolution
        {
            get
            {
                if (GetQuery("System.Photo.FocalPlaneXResolution") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.FocalPlaneXResolution", value);
        }

        /// <summary>
        /// Focal plane Y resolution. (rw)
        /// Used for Fuji and Nikon.
        /// </summary>
        public double FocalPlaneYResolution
        {
            get
            {
                if (GetQuery("System.Photo.FocalPlaneYResolution") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.FocalPlaneYResolution", value);
        }

        /// <summary>
        /// Exposure bias. (rw)
        /// Used for Fuji, Nikon and Pentax.
        /// </summary>
        public double ExposureBias
        {
            get
            {
                if (GetQuery("System.Photo.ExposureBias") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.ExposureBias", value);
        }

        /// <summary>
        /// Exposure program the camera used at the time images capture. (r)
        /// Read value is an uint.
        /// Used for Canon, Nikon and Nikon.
        /// </summary>
        public PhotoExposureProgram ExposureProgram
        {
            get
            {
                object metadataExposureProgram = _metadata.GetQuery("System.Photo.ExposureProgram");
                // Only a boxed uint matches; other numeric types, or values not defined in the
                // enum, give Unknown.
                if (metadataExposureProgram is uint)
                {
                    uint rawValue = (uint)metadataExposureProgram;
                     if (Enum.IsDefined(typeof(PhotoExposureProgram), rawValue))
                    {
                        return (PhotoExposureProgram)Enum.ToObject(typeof(PhotoExposureProgram), rawValue);
                    }
                }
                return PhotoExposureProgram.Unknown;
            }
        }

        /// <summary>
        /// Flash. (r)
        /// Used for Canon, Nikon and Olympus.
        /// </summary>
        public PhotoFlash Flash
        {
            get
            {
                object metadataFlash = _metadata.GetQuery("System.Photo.Flash");
                if (metadataFlash is uint)
                {
                    uint rawValue = (uint)metadataFlash;
                    // Combined flag values count as defined only if the enum declares them;
                    // otherwise the result is NoFlash.
                    if (Enum.IsDefined(typeof(PhotoFlash), rawValue))
                    {
                        return (PhotoFlash)Enum.ToObject(typeof(PhotoFlash), rawValue);
                    }
                }
                return PhotoFlash.NoFlash;
            }
        }

        /// <summary>
        /// Sensitivity as defined in ISO 12232. (rw)
        /// Read value is a System.Double.
        /// Write value is a System.Double.
        /// Used for Canon, Casio, Nikon and Panasonic.
        /// Can only be used with TiffBitmapEncoder.
        /// </summary>
        public double ExposureIndex
        {
            get
            {
                if (GetQuery("System.Photo.ExposureIndex") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.ExposureIndex", value);
        }

        /// <summary>
        /// Amount of flash energy. (rw)
        /// Used for Canon and Nikon.
        /// </summary>
        public double FlashEnergy
        {
            get
            {
                if (GetQuery("System.Photo.FlashEnergy") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.FlashEnergy", value);
        }

        /// <summary>
        /// F number taken at capture time. (rw)
        /// Used for Canon, Casio, Nikon, Olympus and Pentax.
        /// </summary>
        public double FNumber
        {
            get
            {
                if (GetQuery("System.Photo.FNumber") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.FNumber", value);
        }

        /// <summary>
        /// Reciprocal shutter value associated with focus area. (rw)
        /// Used for Casio, Nikon, Olympus and Pentax.
        /// </summary>
        public double ShutterSpeed
        {
            get
            {
                if (GetQuery("System.Photo.ShutterSpeed") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.ShutterSpeed", value);
        }

        /// <summary>
        /// Amount of time the shutter was open when the photo was taken. (rw)
        /// Used for Panasonic.
        /// </summary>
        public double ExposureTime
        {
            get
            {
                if (GetQuery("System.Photo.ExposureTime") is double rawValue)
                {
                    return rawValue;
                }
                return 0;
            }
            set => SetQuery("System.Photo.ExposureTime", value);
        }
    }

}
