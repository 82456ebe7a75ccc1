using Telranix.SolneVo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Media.Imaging;

namespace Telranix.SolneVo.Imaging.Xmp
{
    /// <summary>
    /// Holds the EXIF sub-block of a photo's metadata as typed properties, each tied by an Exif
    /// attribute to the query key it is read from. Entries no property takes are kept in
    /// unmappedValues, and every non-null entry read is kept in allValues for Save.
    /// </summary>
    public class EXIF
    {
        private object exifVersion;
        private string flashpixVersion;
        private ushort? colorSpace;
        private object componentsConfiguration;
        private Rational? compressedBitsPerPixel;
        private XmpInteger pixelXDimension;
        private XmpInteger pixelYDimension;
        private XmpLangAlt userComment;
        private XmpText relatedSoundFile;
        private XmpDate dateTimeOriginal;
        private XmpDate dateTimeDigitized;
        private Rational? exposureTime;
        private Rational? fNumber;
        private ushort? exposureProgram;
        private XmpText spectralSensitivity;
        private ushort? isoSpeed;
        private Rational? shutterSpeedValue;
        private Rational? apertureValue;
        private Rational? brightnessValue;
        private Rational? exposureBiasValue;
        private Rational? maxApertureValue;
        private Rational? subjectDistance;
        private ushort? meteringMode;
        private short? lightSource;
        private object flash;
        private Rational? focalLength;
        private XmpSeq<XmpInteger> subjectArea;
        private Rational? flashEnergy;
        private object spatialFrequencyResponse;
        private Rational? focalPlaneXResolution;
        private Rational? focalPlaneYResolution;
        private short? focalPlaneResolutionUnit;
        private XmpSeq<XmpInteger> subjectLocation;
        private short? sensingMethod;
        private short? fileSource;
        private short? sceneType;
        private short? customRendered;
        private ushort? exposureMode;
        private short? whiteBalance;
        private object cfaPattern;
        private Rational? digitalZoomRatio;
        private XmpInteger focalLengthIn35mmFilm;
        private short? sceneCaptureType;
        private short? gainControl;
        private ushort? contrast;
        private ushort? saturation;
        private ushort? sharpness;
        private object deviceSettingDescription;
        private short? subjectDistanceRange;
        private XmpText imageUniqueID;
        private ushort? orientation;
        private Rational? lensSpecification;
        private string lensModel;
        /// <summary>
        /// Keys are the full query strings from the metadata, such as "/{ushort=33434}".
        /// Dictionary.Add throws on a duplicate key, so calling Read twice on the same instance
        /// fails on the first repeated entry.
        /// </summary>
        private Dictionary<string, object> unmappedValues;
        /// <summary>
        /// Save writes from this map alone. A value set through a property after Read is not
        /// written back, and only what Read collected is.
        /// </summary>
        private Dictionary<string, object> allValues;

        public EXIF()
        {
            unmappedValues = new Dictionary<string, object>();
            allValues = new Dictionary<string, object>();
        }

        [Exif(PropertyId = "{ushort=36864}")]
        public object ExifVersion
        {
            get
            {
                return exifVersion;
            }
            set
            {
                exifVersion = value;
            }
        }

        [Exif(PropertyId = "{ushort=40960}")]
        public string FlashpixVersion
        {
            get
            {
                return flashpixVersion;
            }
            set
            {
                flashpixVersion = value;
            }
        }

        [Exif(PropertyId = "{ushort=40961}")]
        public ushort? ColorSpace
        {
            get
            {
                return colorSpace;
            }
            set
            {
                colorSpace = value;
            }
        }

        [Exif(PropertyId = "{ushort=37121}")]
        public object ComponentsConfiguration
        {
            get
            {
                return componentsConfiguration;
            }
            set
            {
                componentsConfiguration = value;
            }
        }

        [Exif(PropertyId = "{ushort=37122}")]
        public Rational? CompressedBitsPerPixel
        {
            get
            {
                return compressedBitsPerPixel;
            }
            set
            {
                compressedBitsPerPixel = value;
            }
        }

        [Exif(PropertyId = "{ushort=40962}")]
        public XmpInteger PixelXDimension
        {
            get
            {
                return pixelXDimension;
            }
            set
            {
                pixelXDimension = value;
            }
        }

        [Exif(PropertyId = "{ushort=40963}")]
        public XmpInteger PixelYDimension
        {
            get
            {
                return pixelYDimension;
            }
            set
            {
                pixelYDimension = value;
            }
        }

        [Exif(PropertyId = "{ushort=37510}")]
        public XmpLangAlt UserComment
        {
            get
            {
                return userComment;
            }
            set
            {
                userComment = value;
            }
        }

        [Exif(PropertyId = "{ushort=40964}")]
        public XmpText RelatedSoundFile
        {
            get
            {
                return relatedSoundFile;
            }
            set
            {
                relatedSoundFile = value;
            }
        }

        [Exif(PropertyId = "{ushort=36867}")]
        public XmpDate DateTimeOriginal
        {
            get
            {
                return dateTimeOriginal;
            }
            set
            {
                dateTimeOriginal = value;
            }
        }

        [Exif(PropertyId = "{ushort=36868}")]
        public XmpDate DateTimeDigitized
        {
            get
            {
                return dateTimeDigitized;
            }
            set
            {
                dateTimeDigitized = value;
            }
        }

        [Exif(PropertyId = "{ushort=33434}")]
        public Rational? ExposureTime
        {
            get
            {
                return exposureTime;
            }
            set
            {
                exposureTime = value;
            }
        }

        [Exif(PropertyId = "{ushort=33437}")]
        public Rational? FNumber
        {
            get
            {
                return fNumber;
            }
            set
            {
                fNumber = value;
            }
        }

        [Exif(PropertyId = "{ushort=34850}")]
        public ushort? ExposureProgram
        {
            get
            {
                return exposureProgram;
            }
            set
            {
                exposureProgram = value;
            }
        }

        [Exif(PropertyId = "{ushort=34852}")]
        public XmpText SpectralSensitivity
        {
            get
            {
                return spectralSensitivity;
            }
            set
            {
                spectralSensitivity = value;
            }
        }

        [Exif(PropertyId = "{ushort=34855}")]
        public ushort? ISOSpeed
        {
            get
            {
                return isoSpeed;
            }
            set
            {
                isoSpeed = value;
            }
        }

        [Exif(PropertyId = "{ushort=37377}")]
        public Rational? ShutterSpeedValue
        {
            get
            {
                return shutterSpeedValue;
            }
            set
            {
                shutterSpeedValue = value;
            }
        }

        [Exif(PropertyId = "{ushort=37378}")]
        public Rational? ApertureValue
        {
            get
            {
                return apertureValue;
            }
            set
            {
                apertureValue = value;
            }
        }

        [Exif(PropertyId = "{ushort=37379}")]
        public Rational? BrightnessValue
        {
            get
            {
                return brightnessValue;
            }
            set
            {
                brightnessValue = value;
            }
        }

        [Exif(PropertyId = "{ushort=37380}")]
        public Rational? ExposureBiasValue
        {
            get
            {
                return exposureBiasValue;
            }
            set
            {
                exposureBiasValue = value;
            }
        }

        [Exif(PropertyId = "{ushort=37381}")]
        public Rational? MaxApertureValue
        {
            get
            {
                return maxApertureValue;
            }
            set
            {
                maxApertureValue = value;
            }
        }

        [Exif(PropertyId = "{ushort=37382}")]
        public Rational? SubjectDistance
        {
            get
            {
                return subjectDistance;
            }
            set
            {
                subjectDistance = value;
            }
        }

        [Exif(PropertyId = "{ushort=37383}")]
        public ushort? MeteringMode
        {
            get
            {
                return meteringMode;
            }
            set
            {
                meteringMode = value;
            }
        }

        [Exif(PropertyId = "{ushort=37384}")]
        public short? LightSource
        {
            get
            {
                return lightSource;
            }
            set
            {
                lightSource = value;
            }
        }

        [Exif(PropertyId = "{ushort=37385}")]
        public object Flash
        {
            get
            {
                return flash;
            }
            set
            {
                flash = value;
            }
        }

        [Exif(PropertyId = "{ushort=37386}")]
        public Rational? FocalLength
        {
            get
            {
                return focalLength;
            }
            set
            {
                focalLength = value;
            }
        }

        [Exif(PropertyId = "{ushort=37396}")]
        public XmpSeq<XmpInteger> SubjectArea
        {
            get
            {
                return subjectArea;
            }
            set
            {
                subjectArea = value;
            }
        }

        [Exif(PropertyId = "{ushort=41483}")]
        public Rational? FlashEnergy
        {
            get
            {
                return flashEnergy;
            }
            set
            {
                flashEnergy = value;
            }
        }

        [Exif(PropertyId = "{ushort=41484}")]
        public object SpatialFrequencyResponse
        {
            get
            {
                return spatialFrequencyResponse;
            }
            set
            {
                spatialFrequencyResponse = value;
            }
        }

        [Exif(PropertyId = "{ushort=41486}")]
        public Rational? FocalPlaneXResolution
        {
            get
            {
                return focalPlaneXResolution;
            }
            set
            {
                focalPlaneXResolution = value;
            }
        }

        [Exif(PropertyId = "{ushort=41487}")]
        public Rational? FocalPlaneYResolution
        {
            get
            {
                return focalPlaneYResolution;
            }
            set
            {
                focalPlaneYResolution = value;
            }
        }

        [Exif(PropertyId = "{ushort=41488}")]
        public short? FocalPlaneResolutionUnit
        {
            get
            {
                return focalPlaneResolutionUnit;
            }
            set
            {
                focalPlaneResolutionUnit = value;
            }
        }

        [Exif(PropertyId = "{ushort=41492}")]
        public XmpSeq<XmpInteger> SubjectLocation
        {
            get
            {
                return subjectLocation;
            }
            set
            {
                subjectLocation = value;
            }
        }

        [Exif(PropertyId = "{ushort=41495}")]
        public short? SensingMethod
        {
            get
            {
                return sensingMethod;
            }
            set
            {
                sensingMethod = value;
            }
        }

        [Exif(PropertyId = "{ushort=41728}")]
        public short? FileSource
        {
            get
            {
                return fileSource;
            }
            set
            {
                fileSource = value;
            }
        }

        [Exif(PropertyId = "{ushort=41729}")]
        public short? SceneType
        {
            get
            {
                return sceneType;
            }
            set
            {
                sceneType = value;
            }
        }

        [Exif(PropertyId = "{ushort=41985}")]
        public short? CustomRendered
        {
            get
            {
                return customRendered;
            }
            set
            {
                customRendered = value;
            }
        }

        [Exif(PropertyId = "{ushort=41986}")]
        public ushort? ExposureMode
        {
            get
            {
                return exposureMode;
            }
            set
            {
                exposureMode = value;
            }
        }

        [Exif(PropertyId = "{ushort=41987}")]
        public short? WhiteBalance
        {
            get
            {
                return whiteBalance;
            }
            set
            {
                whiteBalance = value;
            }
        }

        [Exif(PropertyId = "{ushort=41730}")]
        public object CFAPattern
        {
            get
            {
                return cfaPattern;
            }
            set
            {
                cfaPattern = value;
            }
        }

        [Exif(PropertyId = "{ushort=41988}")]
        public Rational? DigitalZoomRatio
        {
            get
            {
                return digitalZoomRatio;
            }
            set
            {
                digitalZoomRatio = value;
            }
        }

        [Exif(PropertyId = "{ushort=41989}")]
        public XmpInteger FocalLengthIn35mmFilm
        {
            get
            {
                return focalLengthIn35mmFilm;
            }
            set
            {
                focalLengthIn35mmFilm = value;
            }
        }

        [Exif(PropertyId = "{ushort=41990}")]
        public short? SceneCaptureType
        {
            get
            {
                return sceneCaptureType;
            }
            set
            {
                sceneCaptureType = value;
            }
        }

        [Exif(PropertyId = "{ushort=41991}")]
        public short? GainControl
        {
            get
            {
                return gainControl;
            }
            set
            {
                gainControl = value;
            }
        }

        [Exif(PropertyId = "{ushort=41992}")]
        public ushort? Contrast
        {
            get
            {
                return contrast;
            }
            set
            {
                contrast = value;
            }
        }

        [Exif(PropertyId = "{ushort=41993}")]
        public ushort? Saturation
        {
            get
            {
                return saturation;
            }
            set
            {
                saturation = value;
            }
        }

        [Exif(PropertyId = "{ushort=41994}")]
        public ushort? Sharpness
        {
            get
            {
                return sharpness;
            }
            set
            {
                sharpness = value;
            }
        }

        [Exif(PropertyId = "{ushort=41995}")]
        public object DeviceSettingDescription
        {
            get
            {
                return deviceSettingDescription;
            }
            set
            {
                deviceSettingDescription = value;
            }
        }

        [Exif(PropertyId = "{ushort=41996}")]
        public short? SubjectDistanceRange
        {
            get
            {
                return subjectDistanceRange;
            }
            set
            {
                subjectDistanceRange = value;
            }
        }

        [Exif(PropertyId = "{ushort=42016}")]
        public XmpText ImageUniqueID
        {
            get
            {
                return imageUniqueID;
            }
            set
            {
                imageUniqueID = value;
            }
        }

        [Exif(PropertyId = "{ushort=274}")]
        public ushort? Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                orientation = value;
            }
        }

        [Exif(PropertyId = "{ushort=42034}")]
        public Rational? LensSpecification
        {
            get
            {
                return lensSpecification;
            }
            set
            {
                lensSpecification = value;
            }
        }

        [Exif(PropertyId = "{ushort=42036}")]
        public string LensModel
        {
            get
            {
                return lensModel;
            }
            set
            {
                lensModel = value;
            }
        }

        /// <summary>
        /// Resolves a key to a property. It tries a property with that exact name first, then one
        /// whose Exif attribute PropertyId equals the key, e.g. "{ushort=33437}" gives FNumber. It
        /// returns null when neither matches.
        /// </summary>
        private PropertyInfo FindProperty(string name)
        {
            PropertyInfo result = GetType().GetProperty(name);
            if (result == null)
            {
                foreach (PropertyInfo candidate in GetType().GetProperties())
                {
                    ExifAttribute attribute = candidate.GetCustomAttributes(inherit: false).OfType<ExifAttribute>().FirstOrDefault();
                    if (attribute != null && attribute.PropertyId == name)
                    {
                        result = candidate;
                        break;
                    }
                }
            }
            return result;
        }

        public void Read(BitmapMetadata metadata)
        {
            // For a JPEG that holds any metadata, this steps down from the file-level block into
            // the EXIF sub-IFD under APP1 IFD0. Blocks already in "exif" format are left as they
            // are.
            if (System.Windows.Media.Imaging.BitmapMetadataExtensions.Extract(metadata, false).Keys.Count > 0 && metadata.Format != "exif" && metadata.Format == "jpg")
            {
                // The "as" cast gives null when the query returns something other than a block,
                // and the check below then returns early.
                metadata = metadata.GetQuery("/app1/{ushort=0}/{ushort=34665}") as BitmapMetadata;
            }
            // Null input, a missing sub-block, or any format other than exif leaves the object
            // unchanged.
            if (metadata == null || metadata.Format != "exif")
            {
                return;
            }
            foreach (string item in metadata)
            {
                // Enumerating a block gives keys with a leading "/". That slash is stripped, so
                // "/{ushort=36867}" is matched against "{ushort=36867}".
                PropertyInfo property = FindProperty(item.Substring(1));
                object value = null;
                // A query that throws is treated like a null value. The entry is then skipped
                // entirely and goes into neither map.
                try
                {
                    value = metadata.GetQuery(item);
                }
                catch (Exception)
                {
                }
                if (property != null && value != null)
                {
                    try
                    {
                        // WIC hands back a rational as one 64-bit value, with the numerator in the
                        // low 32 bits and the denominator in the high 32. For example,
                        // 0x0000_00C8_0000_0001 becomes 1/200. A zero denominator is replaced by
                        // 1, so 5/0 reads as 5/1.
                        if (value.GetType() == typeof(ulong) && property.PropertyType == typeof(Rational?))
                        {
                            ulong packed = (ulong)value;
                            // Casting to int reinterprets the bits as signed in both branches. An
                            // unsigned half above int.MaxValue therefore comes out negative.
                            int denominator = (int)(packed >> 32);
                            int numerator = (int)packed;
                            Rational rational = new Rational(numerator, (denominator != 0) ? denominator : 1);
                            property.SetValue(this, rational);
                            // continue skips the allValues.Add at the end of the loop, so the raw
                            // value is recorded here for Save before moving on.
                            allValues.Add(item, value);
                            continue;
                        }
                        else if (value.GetType() == typeof(long) && property.PropertyType == typeof(Rational?))
                        {
                            long packed = (long)value;
                            int denominator = (int)(packed >> 32);
                            int numerator = (int)packed;
                            Rational rational = new Rational(numerator, (denominator != 0) ? denominator : 1);
                            property.SetValue(this, rational);
                            allValues.Add(item, value);
                            continue;
                        }
                        else
                        {
                            // SetValue throws when the raw value's type does not match the
                            // property's type. The catch below then tries a conversion instead.
                            property.SetValue(this, value);
                        }
                    }
                    catch (Exception)
                    {
                        try
                        {
                            // As a fallback, the value is wrapped with a constructor of the
                            // property type that takes the raw value's type. When no such
                            // constructor exists, or it throws, the entry is kept in
                            // unmappedValues instead.
                            ConstructorInfo constructor = property.PropertyType.GetConstructor(new Type[1]
                            {
                            value.GetType()
                            });
                            if (constructor != null)
                            {
                                object converted = constructor.Invoke(new object[1]
                                {
                                value
                                });
                                if (converted != null)
                                {
                                    property.SetValue(this, converted);
                                }
                                else
                                {
                                    unmappedValues.Add(item, value);
                                }
                            }
                            else
                            {
                                unmappedValues.Add(item, value);
                            }
                        }
                        catch (Exception)
                        {
                            if (value != null)
                            {
                                unmappedValues.Add(item, value);
                            }
                        }
                    }
                }
                else if (value != null)
                {
                    unmappedValues.Add(item, value);
                }
                if (value != null)
                {
                    allValues.Add(item, value);
                }
            }
        }

        /// <summary>
        /// Builds a fresh block named containerName, "exif" by default, from allValues. Nothing
        /// from the instance's typed properties is used.
        /// </summary>
        public BitmapMetadata Save(string containerName = "exif")
        {
            BitmapMetadata bitmapMetadata = new BitmapMetadata(containerName);
            foreach (KeyValuePair<string, object> item in allValues)
            {
                // Entries whose value is null are left out by the helper's name. Because Read
                // never stores null, every collected entry is written.
                System.Windows.Media.Imaging.BitmapMetadataExtensions.SetQueryIfNotNull(bitmapMetadata, item.Key, item.Value);
            }
            return bitmapMetadata;
        }
    }
}
