/*
 * Holds one image's values for the EXIF namespace of XMP metadata as a flat set of properties.
 * Each property wraps a private field: the getter returns it and the setter stores the given value
 * unchanged, with no validation, conversion or cross-field check. The namespace prefix appears
 * twice, once in the class attribute and once in the Namespace property from IXmpSchema. No call
 * order is required, and a property that is never set keeps its type's default value. Paired
 * fields, such as a GPS reference and its measurement, are stored independently, so the caller
 * must keep them consistent.
 */
using System.ComponentModel;

namespace Telranix.SolneVo.Imaging.Xmp.Schemas
{
	/// <summary>
	/// The prefix given here and the string returned by the Namespace property at the end of the
	/// class are kept separately. Both read "exif", and editing only one would make the attribute
	/// and the interface member report different prefixes.
	/// </summary>
	[XmpAttribute(Namespace = "exif")]
	public class EXIFQueries : IXmpSchema
	{
		/// <summary>
		/// Each backing field is read and written only by its own property, so the object's whole
		/// state is these fields, and nothing here resets, derives or recomputes them.
		/// </summary>
		private XmpClosedChoiceOfText exifVersion;

		/// <summary>
		/// The version is typed as a closed choice of text, not an integer, so it is kept in text
		/// form. FlashpixVersion below uses the same type and is stored independently.
		/// </summary>
		public XmpClosedChoiceOfText ExifVersion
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

		private XmpClosedChoiceOfText flashpixVersion;

		public XmpClosedChoiceOfText FlashpixVersion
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

		/// <summary>
		/// ColorSpace, like every XmpClosedChoiceOfInteger property here, accepts whatever the
		/// wrapper holds, because this class does not limit it to any set of codes.
		/// </summary>
		private XmpClosedChoiceOfInteger colorSpace;

		public XmpClosedChoiceOfInteger ColorSpace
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

		/// <summary>
		/// Stored as an ordered sequence of integer choices, so element order carries meaning. The
		/// setter replaces the whole sequence at once instead of merging entries.
		/// </summary>
		private XmpSeq<XmpClosedChoiceOfInteger> componentsConfiguration;

		public XmpSeq<XmpClosedChoiceOfInteger> ComponentsConfiguration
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

		/// <summary>
		/// Rational values are kept as XmpRational and never reduced or turned into floating point
		/// here. This class performs no division, so a zero denominator is neither rejected nor
		/// handled.
		/// </summary>
		private XmpRational compressedBitsPerPixel;

		public XmpRational CompressedBitsPerPixel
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

		/// <summary>
		/// Width and height are two independent integers, and nothing ties them to each other or to
		/// the decoded image's real size.
		/// </summary>
		private XmpInteger pixelXDimension;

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

		private XmpInteger pixelYDimension;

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

		private XmpLangAlt userComment;

		/// <summary>
		/// UserComment is the only property with a per-property attribute, marking its Category as
		/// External. XmpLangAlt lets it carry text in several languages.
		/// </summary>
		[XmpAttribute(Category = XmpCategory.External)]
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

		private XmpText relatedSoundFile;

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

		/// <summary>
		/// The original and digitized dates are separate XmpDate values with no enforced order, so
		/// a digitized time earlier than the original is stored as given.
		/// </summary>
		private XmpDate dateTimeOriginal;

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

		private XmpDate dateTimeDigitized;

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

		private XmpRational exposureTime;

		public XmpRational ExposureTime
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

		private XmpRational fNumber;

		public XmpRational FNumber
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

		private XmpClosedChoiceOfInteger exposureProgram;

		public XmpClosedChoiceOfInteger ExposureProgram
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

		private XmpText spectralSensitivity;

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

		/// <summary>
		/// ISOSpeedRatings, SubjectArea and SubjectLocation are integer sequences. An empty
		/// sequence and an unset property stay distinct states, since each setter stores exactly
		/// what it receives.
		/// </summary>
		private XmpSeq<XmpInteger> isoSpeedRatings;

		public XmpSeq<XmpInteger> ISOSpeedRatings
		{
			get
			{
				return isoSpeedRatings;
			}
			set
			{
				isoSpeedRatings = value;
			}
		}

		/// <summary>
		/// OECF and SpatialFrequencyResponse share the OECF_SFR type but use separate fields, so
		/// setting one never changes the other.
		/// </summary>
		private OECF_SFR oecf;

		public OECF_SFR OECF
		{
			get
			{
				return oecf;
			}
			set
			{
				oecf = value;
			}
		}

		/// <summary>
		/// ShutterSpeedValue and ApertureValue sit beside ExposureTime and FNumber with no
		/// derivation between them. Updating one pair leaves the other unchanged even when both
		/// describe the same exposure.
		/// </summary>
		private XmpRational shutterSpeedValue;

		public XmpRational ShutterSpeedValue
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

		private XmpRational apertureValue;

		public XmpRational ApertureValue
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

		private XmpRational brightnessValue;

		public XmpRational BrightnessValue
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

		private XmpRational exposureBiasValue;

		public XmpRational ExposureBiasValue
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

		private XmpRational maxApertureValue;

		public XmpRational MaxApertureValue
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

		private XmpRational subjectDistance;

		public XmpRational SubjectDistance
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

		private XmpClosedChoiceOfInteger meteringMode;

		public XmpClosedChoiceOfInteger MeteringMode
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

		private XmpClosedChoiceOfInteger lightSource;

		public XmpClosedChoiceOfInteger LightSource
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

		/// <summary>
		/// Flash uses its own XmpFlash type rather than an integer choice, so its inner structure
		/// is defined by that type and this property only stores it.
		/// </summary>
		private XmpFlash flash;

		public XmpFlash Flash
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

		private XmpRational focalLength;

		public XmpRational FocalLength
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

		private XmpSeq<XmpInteger> subjectArea;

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

		private XmpRational flashEnergy;

		public XmpRational FlashEnergy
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

		private OECF_SFR spatialFrequencyResponse;

		public OECF_SFR SpatialFrequencyResponse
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

		private XmpRational focalPlaneXResolution;

		public XmpRational FocalPlaneXResolution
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

		private XmpRational focalPlaneYResolution;

		public XmpRational FocalPlaneYResolution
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

		private XmpClosedChoiceOfInteger focalPlaneResolutionUnit;

		public XmpClosedChoiceOfInteger FocalPlaneResolutionUnit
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

		private XmpSeq<XmpInteger> subjectLocation;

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

		private XmpClosedChoiceOfInteger sensingMethod;

		public XmpClosedChoiceOfInteger SensingMethod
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

		private XmpClosedChoiceOfInteger fileSource;

		public XmpClosedChoiceOfInteger FileSource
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

		private XmpClosedChoiceOfInteger sceneType;

		public XmpClosedChoiceOfInteger SceneType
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

		private XmpClosedChoiceOfInteger customRendered;

		public XmpClosedChoiceOfInteger CustomRendered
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

		private XmpClosedChoiceOfInteger exposureMode;

		public XmpClosedChoiceOfInteger ExposureMode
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

		private XmpClosedChoiceOfInteger whiteBalance;

		public XmpClosedChoiceOfInteger WhiteBalance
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

		/// <summary>
		/// The property has the same name as its type. C# allows this, and the declared type here
		/// still resolves to the CFAPattern type.
		/// </summary>
		private CFAPattern cfaPattern;

		public CFAPattern CFAPattern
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

		private XmpRational digitalZoomRatio;

		public XmpRational DigitalZoomRatio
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

		private XmpInteger focalLengthIn35mmFilm;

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

		private XmpClosedChoiceOfInteger sceneCaptureType;

		public XmpClosedChoiceOfInteger SceneCaptureType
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

		private XmpClosedChoiceOfInteger gainControl;

		public XmpClosedChoiceOfInteger GainControl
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

		private XmpRational contrast;

		public XmpRational Contrast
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

		private XmpRational saturation;

		public XmpRational Saturation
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

		private XmpRational sharpness;

		public XmpRational Sharpness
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

		/// <summary>
		/// The description is a sequence of DeviceSettings entries, and the setter replaces the
		/// sequence as a whole.
		/// </summary>
		private XmpSeq<DeviceSettings> deviceSettingDescription;

		public XmpSeq<DeviceSettings> DeviceSettingDescription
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

		private XmpClosedChoiceOfInteger subjectDistanceRange;

		public XmpClosedChoiceOfInteger SubjectDistanceRange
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

		private XmpText imageUniqueID;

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

		/// <summary>
		/// The GPS group begins here. GPSVersionID is plain text, so no version format is enforced
		/// when it is set.
		/// </summary>
		private XmpText gpsVersionID;

		public XmpText GPSVersionID
		{
			get
			{
				return gpsVersionID;
			}
			set
			{
				gpsVersionID = value;
			}
		}

		/// <summary>
		/// Latitude and longitude use XmpGPSCoordinate, as does the destination pair further down.
		/// The class keeps no link between the two pairs or between a latitude and its longitude.
		/// </summary>
		private XmpGPSCoordinate gpsLatitude;

		public XmpGPSCoordinate GPSLatitude
		{
			get
			{
				return gpsLatitude;
			}
			set
			{
				gpsLatitude = value;
			}
		}

		private XmpGPSCoordinate gpsLongitude;

		public XmpGPSCoordinate GPSLongitude
		{
			get
			{
				return gpsLongitude;
			}
			set
			{
				gpsLongitude = value;
			}
		}

		/// <summary>
		/// GPSAltitudeRef is stored apart from GPSAltitude below. Reading an altitude needs both,
		/// yet the class never checks that they were set together.
		/// </summary>
		private XmpClosedChoiceOfInteger gpsAltitudeRef;

		public XmpClosedChoiceOfInteger GPSAltitudeRef
		{
			get
			{
				return gpsAltitudeRef;
			}
			set
			{
				gpsAltitudeRef = value;
			}
		}

		private XmpRational gpsAltitude;

		public XmpRational GPSAltitude
		{
			get
			{
				return gpsAltitude;
			}
			set
			{
				gpsAltitude = value;
			}
		}

		/// <summary>
		/// The GPS time stamp is a separate XmpDate, unrelated to DateTimeOriginal or
		/// DateTimeDigitized, and nothing compares them.
		/// </summary>
		private XmpDate gpsTimeStamp;

		public XmpDate GPSTimeStamp
		{
			get
			{
				return gpsTimeStamp;
			}
			set
			{
				gpsTimeStamp = value;
			}
		}

		private XmpText gpsSatellites;

		public XmpText GPSSatellites
		{
			get
			{
				return gpsSatellites;
			}
			set
			{
				gpsSatellites = value;
			}
		}

		private XmpClosedChoiceOfText gpsStatus;

		public XmpClosedChoiceOfText GPSStatus
		{
			get
			{
				return gpsStatus;
			}
			set
			{
				gpsStatus = value;
			}
		}

		private XmpText gpsMeasureMode;

		public XmpText GPSMeasureMode
		{
			get
			{
				return gpsMeasureMode;
			}
			set
			{
				gpsMeasureMode = value;
			}
		}

		private XmpRational gpsDop;

		public XmpRational GPSDOP
		{
			get
			{
				return gpsDop;
			}
			set
			{
				gpsDop = value;
			}
		}

		/// <summary>
		/// Each text reference for speed, track, image direction, destination bearing and
		/// destination distance is paired by name with the rational after it. They remain
		/// independent fields with no consistency check.
		/// </summary>
		private XmpClosedChoiceOfText gpsSpeedRef;

		public XmpClosedChoiceOfText GPSSpeedRef
		{
			get
			{
				return gpsSpeedRef;
			}
			set
			{
				gpsSpeedRef = value;
			}
		}

		private XmpRational gpsSpeed;

		public XmpRational GPSSpeed
		{
			get
			{
				return gpsSpeed;
			}
			set
			{
				gpsSpeed = value;
			}
		}

		private XmpClosedChoiceOfText gpsTrackRef;

		public XmpClosedChoiceOfText GPSTrackRef
		{
			get
			{
				return gpsTrackRef;
			}
			set
			{
				gpsTrackRef = value;
			}
		}

		private XmpRational gpsTrack;

		public XmpRational GPSTrack
		{
			get
			{
				return gpsTrack;
			}
			set
			{
				gpsTrack = value;
			}
		}

		private XmpClosedChoiceOfText gpsImgDirectionRef;

		public XmpClosedChoiceOfText GPSImgDirectionRef
		{
			get
			{
				return gpsImgDirectionRef;
			}
			set
			{
				gpsImgDirectionRef = value;
			}
		}

		private XmpRational gpsImgDirection;

		public XmpRational GPSImgDirection
		{
			get
			{
				return gpsImgDirection;
			}
			set
			{
				gpsImgDirection = value;
			}
		}

		private XmpText gpsMapDatum;

		public XmpText GPSMapDatum
		{
			get
			{
				return gpsMapDatum;
			}
			set
			{
				gpsMapDatum = value;
			}
		}

		private XmpGPSCoordinate gpsDestLatitude;

		public XmpGPSCoordinate GPSDestLatitude
		{
			get
			{
				return gpsDestLatitude;
			}
			set
			{
				gpsDestLatitude = value;
			}
		}

		private XmpGPSCoordinate gpsDestLongitude;

		public XmpGPSCoordinate GPSDestLongitude
		{
			get
			{
				return gpsDestLongitude;
			}
			set
			{
				gpsDestLongitude = value;
			}
		}

		private XmpClosedChoiceOfText gpsDestBearingRef;

		public XmpClosedChoiceOfText GPSDestBearingRef
		{
			get
			{
				return gpsDestBearingRef;
			}
			set
			{
				gpsDestBearingRef = value;
			}
		}

		private XmpRational gpsDestBearing;

		public XmpRational GPSDestBearing
		{
			get
			{
				return gpsDestBearing;
			}
			set
			{
				gpsDestBearing = value;
			}
		}

		private XmpClosedChoiceOfText gpsDestDistanceRef;

		public XmpClosedChoiceOfText GPSDestDistanceRef
		{
			get
			{
				return gpsDestDistanceRef;
			}
			set
			{
				gpsDestDistanceRef = value;
			}
		}

		private XmpRational gpsDestDistance;

		public XmpRational GPSDestDistance
		{
			get
			{
				return gpsDestDistance;
			}
			set
			{
				gpsDestDistance = value;
			}
		}

		private XmpText gpsProcessingMethod;

		public XmpText GPSProcessingMethod
		{
			get
			{
				return gpsProcessingMethod;
			}
			set
			{
				gpsProcessingMethod = value;
			}
		}

		private XmpText gpsAreaInformation;

		public XmpText GPSAreaInformation
		{
			get
			{
				return gpsAreaInformation;
			}
			set
			{
				gpsAreaInformation = value;
			}
		}

		/// <summary>
		/// GPSDifferential is the last data property. Adding another EXIF field means adding a
		/// backing field and a property in the same pattern, because nothing else in this class
		/// lists the properties.
		/// </summary>
		private XmpClosedChoiceOfInteger gpsDifferential;

		public XmpClosedChoiceOfInteger GPSDifferential
		{
			get
			{
				return gpsDifferential;
			}
			set
			{
				gpsDifferential = value;
			}
		}

		/// <summary>
		/// Has no setter or backing field. It returns the same constant prefix as the class
		/// attribute on every call, so it cannot differ per instance.
		/// </summary>
		public string Namespace
		{
			get
			{
				return "exif";
			}
		}
	}
}
