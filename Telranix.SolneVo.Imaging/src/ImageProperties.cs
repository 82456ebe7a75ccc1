/*
 * Holds the descriptive and technical metadata of one image and builds it from two sources.
 * FromMetadata reads a WPF BitmapMetadata block through WIC queries, and FromLibRaw reads a LibRaw
 * RawProcessor and then parses the XMP packet it carries as XML. Each factory creates a fresh
 * instance and copies values field by field inside a try block. Later sources overwrite or merge
 * with earlier ones in a fixed order. Dates and file size use sentinel values (default DateTime,
 * -1) and fall back lazily to the file system once Path is set. Display properties such as Camera,
 * Lens and Exposure build their strings from the stored fields on every read, and
 * GuessMissingLensMetadata can be called afterwards to fill lens data from the lens model text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SolneVo.Imaging;
using SolneVo.Mathematics.Geolocation;
using Telranix.SolneVo.Core;
using Telranix.SolneVo.Core.Definitions;
using Telranix.SolneVo.Imaging.BitmapSources;
using System.Xml;
using System.IO;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// Image properties
    /// </summary>
    public sealed class ImageProperties : IImageProperties
    {
        /// <summary>
        /// Maps each LibRaw mount value to the display text stored in CameraMountName and
        /// LensMountName; FromLibRaw looks up both the camera mount and the lens mount in this one
        /// table. Lookups use TryGetValue, so a mount value with no entry here leaves the name
        /// property null instead of failing, and a new enum member only needs a row when a readable
        /// name is wanted.
        /// </summary>
        private static readonly Dictionary<LibRawCameraMounts, string> s_LibRawCameraMounts = new Dictionary<LibRawCameraMounts, string>()
        {
            { LibRawCameraMounts.Alpa, "Alpa" },
            { LibRawCameraMounts.C_Mount, "C-mount" },
            { LibRawCameraMounts.Canon_EF_M, "Canon EF-M" },
            { LibRawCameraMounts.Canon_EF_S, "Canon EF-S" },
            { LibRawCameraMounts.Canon_EF, "Canon EF" },
            { LibRawCameraMounts.Canon_RF, "Canon RF" },
            { LibRawCameraMounts.Contax_N, "Contax N" },
            { LibRawCameraMounts.Contax_645, "Contax 645" },
            { LibRawCameraMounts.Four_Thirds, "4/3" },
            { LibRawCameraMounts.m_4_3, "m4/3" },
            { LibRawCameraMounts.Fuji_G, "Fuji G" },
            { LibRawCameraMounts.Fuji_GX, "Fuji GX" },
            { LibRawCameraMounts.Fuji_X, "Fuji X" },
            { LibRawCameraMounts.Hasselblad_H, "Hasselblad H" },
            { LibRawCameraMounts.Hasselblad_V, "Hasselblad V" },
            { LibRawCameraMounts.Hasselblad_XCD, "Hasselblad XCD" },
            { LibRawCameraMounts.Leica_M, "Leica M" },
            { LibRawCameraMounts.Leica_R, "Leica R" },
            { LibRawCameraMounts.Leica_S, "Leica S" },
            { LibRawCameraMounts.Leica_SL, "Leica SL" },
            { LibRawCameraMounts.Leica_TL, "Leica TL" },
            { LibRawCameraMounts.LPS_L_mount, "LPS L-mount" },
            { LibRawCameraMounts.Mamiya_RZ_RB, "Mamiya RZ/RB" },
            { LibRawCameraMounts.Mamiya_645, "Mamiya 645" },
            { LibRawCameraMounts.Sony_A, "Sony/Minolta A" },
            { LibRawCameraMounts.Nikkor_1, "Nikkor 1" },
            { LibRawCameraMounts.Nikkor_F, "Nikkor F" },
            { LibRawCameraMounts.Nikkor_Z, "Nikkor Z" },
            { LibRawCameraMounts.Pentax_645, "Pentax 645" },
            { LibRawCameraMounts.Pentax_K, "Pentax K" },
            { LibRawCameraMounts.Pentax_Q, "Pentax Q" },
            { LibRawCameraMounts.Ricoh_module, "Ricoh module" },
            { LibRawCameraMounts.Rollei_bayonet, "Rollei bayonet" },
            { LibRawCameraMounts.Samsung_NX_M, "Samsung NX-M" },
            { LibRawCameraMounts.Samsung_NX, "Samsung NX" },
            { LibRawCameraMounts.Sigma_SA_X3F, "Sigma SA/X3F" },
            { LibRawCameraMounts.Sony_E, "Sony E" },
            { LibRawCameraMounts.Large_format, "Large format" },
            { LibRawCameraMounts.Digital_Back, "Digital Back" },
            { LibRawCameraMounts.Fixed_Lens, "Fixed Lens" },
            { LibRawCameraMounts.Interchangeable_lens_mount_unknown, "Interchangeable lens, mount unknown" },
            { LibRawCameraMounts.Undefined_Mount_or_Fixed_Lens, "Undefined Mount or Fixed Lens" },
        };
        /// <summary>
        /// Display text for LibRaw sensor formats, used by FromLibRaw for both CameraFormatName and
        /// LensFormatName. As with the mount table, a format missing from the dictionary just
        /// leaves the name null, so the table does not have to cover every enum member.
        /// </summary>
        private static readonly Dictionary<LibRawCameraFormats, string> s_LibRawCameraFormats = new Dictionary<LibRawCameraFormats, string>()
        {
            { LibRawCameraFormats.Half_1_2_3_Inch, "1/2.3\"" },
            { LibRawCameraFormats.Type_1_2_Inch, "1/1.7\"" },
            { LibRawCameraFormats.One_Inch, "1\"" },
            { LibRawCameraFormats.R1_MFT_4_3_in, "4/3" },
            { LibRawCameraFormats.APS_C, "APS-C" },
            { LibRawCameraFormats.Leica_DMR, "Leica DMR" },
            { LibRawCameraFormats.APS_H, "APS-H" },
            { LibRawCameraFormats.FF_35mm, "FF 35mm" },
            { LibRawCameraFormats.MF_645_crop_44x33mm, "645 crop 44x33mm" },
            { LibRawCameraFormats.MF_Leica_S_45x30mm, "Leica S 45x30mm" },
            { LibRawCameraFormats.MF_48x36mm, "48x36mm" },
            { LibRawCameraFormats.MF_6_4_5, "6x4.5" },
            { LibRawCameraFormats.MF_6x6, "6x6" },
            { LibRawCameraFormats.MF_6x7, "6x7" },
            { LibRawCameraFormats.MF_6x8, "6x8" },
            { LibRawCameraFormats.MF_6x9, "6x9" },
            { LibRawCameraFormats.LF_Sigma_APS_C, "Sigma APS-C" },
            { LibRawCameraFormats.LF_Sigma_Merrill, "Sigma Merrill" },
            { LibRawCameraFormats.LF_Sigma_APS_H, "Sigma APS-H" },
            { LibRawCameraFormats.MF_Medium_Format, "Medium Format" },
            { LibRawCameraFormats.MF_Large_Format, "Large format" },
            { LibRawCameraFormats.Unknown, "Unknown" },
        };

        /// <summary>
        /// Fixed at construction: only the internal constructor, which FromLibRaw calls with true,
        /// can set it, and the public constructor leaves it false, so IsRaw reports which path
        /// produced the object.
        /// </summary>
        private readonly bool _isRaw;
        /// <summary>
        /// The four date fields use default(DateTime) to mean "not yet known". Each getter treats
        /// that value as the signal to call UpdateFromFileInfo, so assigning default(DateTime)
        /// through a setter turns the file fallback back on.
        /// </summary>
        private DateTime _MetadataDate;
        private DateTime _ModifyDate;
        private DateTime _DateTaken;
        private DateTime _CreateDate;
        /// <summary>
        /// -1 means an unknown size. Both constructors store it through the FileSize setter, and
        /// the getter treats it as the trigger to read the length from disk; 0 is taken as a real
        /// size and does not trigger the lookup.
        /// </summary>
        private long _FileSize;

        /// <summary>
        /// Filled from LibRaw's RawBps in FromLibRaw; FromMetadata does not set it, so it stays 0
        /// for images read that way.
        /// </summary>
        public int BitDepth { get; set; }

        /// <summary>
        /// Used by FromLibRaw to mark the result as raw. The size sentinel must be set here because
        /// the field's own default of 0 would be accepted by the getter as a real size.
        /// </summary>
        internal ImageProperties(bool isRaw)
        {
            FileSize = -1;
            _isRaw = isRaw;
        }

        /// <summary>
        /// Same starting state as the internal constructor except that IsRaw stays false; used by
        /// FromMetadata and by callers that fill the properties themselves.
        /// </summary>
        public ImageProperties()
        {
            FileSize = -1;
        }

        /// <summary>
        /// Stays null when no author was found. FromMetadata merges the author list with XMP
        /// dc:creator entries, while FromLibRaw replaces its single LibRaw artist with the XMP
        /// creator list when the packet has one.
        /// </summary>
        public List<string> Artist { get; internal set; }

        public string Title { get; internal set; }

        public string Headline { get; set; }

        public string Description { get; set; }

        public string ColorProfile { get; set; }

        public string NonRgbColorProfile { get; set; }

        /// <summary>
        /// Copied from BitmapMetadata.Rating or parsed from xmp:Rating; stays 0 when neither source
        /// supplies a value.
        /// </summary>
        public int Rating { get; set; }

        public string CameraModel { get; internal set; }

        public string CameraManufacturer { get; internal set; }

        public int Height { get; internal set; }

        /// <summary>
        /// Stays null until a source supplies keywords; FromMetadata splits comma-separated entries
        /// and merges dc:subject, while FromLibRaw replaces the list with the XMP items.
        /// </summary>
        public List<string> Keywords { get; internal set; }

        /// <summary>
        /// Signed decimal degrees: FromMetadata negates southern latitudes and western longitudes,
        /// and both stay null unless a GPS block supplied them; Longitude is only read when
        /// Latitude was found.
        /// </summary>
        public double? Latitude { get; internal set; }

        public double? Longitude { get; internal set; }

        public ExifOrientation Orientation { get; internal set; }

        /// <summary>
        /// Setting this enables the lazy file-system fallbacks for the dates and FileSize, and it
        /// drives the file-name helper properties. Neither factory sets it, so callers must assign
        /// it before those getters can use the file.
        /// </summary>
        public string Path { get; set; }

        public IReadOnlyList<string> PeopleNames { get; internal set; }

        /// <summary>
        /// Returns the stored value, or, while it is still default(DateTime), first tries to take
        /// the file's creation time. If Path is null or the file is missing nothing changes, and
        /// every later read repeats the existence check.
        /// </summary>
        public DateTime MetadataDate
        {
            get
            {
                if (_MetadataDate == default(DateTime))
                {
                    UpdateFromFileInfo();
                }
                return _MetadataDate;
            }
            set
            {
                _MetadataDate = value;
            }
        }

        /// <summary>
        /// Falls back to the file's last write time, not its creation time, unlike the other three
        /// dates.
        /// </summary>
        public DateTime ModifyDate
        {
            get
            {
                if (_ModifyDate == default(DateTime))
                {
                    UpdateFromFileInfo();
                }
                return _ModifyDate;
            }
            set
            {
                _ModifyDate = value;
            }
        }

        /// <summary>
        /// Both factories also read this getter to decide whether a date was found. At that point
        /// Path is still null, so the file fallback does nothing and the check sees only values
        /// taken from metadata.
        /// </summary>
        public DateTime DateTaken
        {
            get
            {
                if (_DateTaken == default(DateTime))
                {
                    UpdateFromFileInfo();
                }
                return _DateTaken;
            }
            set
            {
                _DateTaken = value;
            }
        }

        /// <summary>
        /// Fills every still-unset date and the size in one pass, so reading any one of them also
        /// settles the others that were unknown; values already set, including those set by the
        /// factories, are never overwritten. Example: after FromMetadata found only a ModifyDate,
        /// reading DateTaken with a valid Path copies the creation time into DateTaken, CreateDate
        /// and MetadataDate but leaves ModifyDate alone. Nothing happens unless Path is non-null
        /// and File.Exists reports the file present.
        /// </summary>
        private void UpdateFromFileInfo()
        {
            if(Path != null && File.Exists(Path))
            {
                var fileInfo = new FileInfo(Path);
                if(fileInfo != null)
                {
                    if (_DateTaken == default(DateTime))
                        _DateTaken = fileInfo.CreationTime;
                    if (_CreateDate == default(DateTime))
                        _CreateDate = fileInfo.CreationTime;
                    if (_MetadataDate == default(DateTime))
                        _MetadataDate = fileInfo.CreationTime;
                    if (_ModifyDate == default(DateTime))
                        _ModifyDate = fileInfo.LastWriteTime;
                    if (_FileSize == -1)
                        _FileSize = fileInfo.Length;
                }
            }
        }

        /// <summary>
        /// Neither factory assigns this, so unless a caller sets it, it normally comes from the
        /// file's creation time through UpdateFromFileInfo.
        /// </summary>
        public DateTime CreateDate
        {
            get
            {
                if (_CreateDate == default(DateTime))
                {
                    UpdateFromFileInfo();
                }
                return _CreateDate;
            }
            set
            {
                _CreateDate = value;
            }
        }

        /// <summary>
        /// Returns -1 when no size was set and the file cannot be found, so callers must treat a
        /// negative value as unknown.
        /// </summary>
        public long FileSize
        {
            get
            {
                if (_FileSize == -1)
                {
                    UpdateFromFileInfo();
                }
                return _FileSize;
            }
            set
            {
                _FileSize = value;
            }
        }

        /// <summary>
        /// Path.GetExtension keeps the leading dot, so "shots/img.cr2" gives ".cr2"; a name without
        /// an extension gives an empty string, and a null Path gives null.
        /// </summary>
        public string Extension
        {
            get
            {
                return Path == null ? null : System.IO.Path.GetExtension(Path);
            }
        }

        /// <summary>
        /// The last path segment, "img.cr2" for "shots/img.cr2"; null when Path is null.
        /// </summary>
        public string FileName
        {
            get
            {
                return Path == null ? null : System.IO.Path.GetFileName(Path);
            }
        }

        /// <summary>
        /// For "shots/img.cr2" this gives "img"; only the last extension is removed, so "a.b.cr2"
        /// gives "a.b".
        /// </summary>
        public string FileNameWithoutExtension
        {
            get
            {
                return Path == null ? null : System.IO.Path.GetFileNameWithoutExtension(Path);
            }
        }

        /// <summary>
        /// The directory part, "shots" for "shots/img.cr2"; a bare file name gives an empty string,
        /// a root path gives null from the framework call, and a null Path gives null.
        /// </summary>
        public string DirectoryName
        {
            get
            {
                return Path == null ? null : System.IO.Path.GetDirectoryName(Path);
            }
        }

        public int Width { get; internal set; }

        public string Copyright { get; internal set; }

        public string Subject { get; internal set; }

        public string Location { get; internal set; }

        public bool IsRaw { get { return _isRaw; } }

        public int ISOSpeed { get; set; }

        public double FocalLength { get; set; }

        public double Aperture { get; set; }

        /// <summary>
        /// APEX aperture value, not an f-number. FromMetadata copies it from System.Photo.Aperture
        /// when present; otherwise both factories derive it from Aperture as 2·log2(N), so f/4
        /// gives 4 and f/2.8 gives about 2.97.
        /// </summary>
        public double ApertureValue { get; set; }

        /// <summary>
        /// Exposure time as read from System.Photo.ExposureTime or LibRaw's ShutterSpeed; Exposure
        /// formats it for display.
        /// </summary>
        public double ShutterSpeed { get; set; }

        public double FocalLengthIn35mmFormat { get; set; }

        public string LensManufacturer { get; set; }

        public string LensModel { get; set; }

        /// <summary>
        /// Set only by FromLibRaw; the matching *Name strings come from the two static tables, so
        /// these enum values stay at their defaults for images read through FromMetadata.
        /// </summary>
        public LibRawCameraMounts LensMount { get; set; }

        public LibRawCameraMounts CameraMount { get; set; }

        public LibRawCameraMakers CameraMaker { get; set; }

        public string LensMountName { get; set; }

        public LibRawCameraFormats CameraFormat { get; set; }

        public LibRawCameraFormats LensFormat { get; set; }

        public string LensFormatName { get; set; }

        public string CameraMountName { get; set; }

        public string CameraFormatName { get; set; }

        /// <summary>
        /// Sensor dimensions and margins as reported by LibRaw, kept apart from Width and Height,
        /// which take LibRaw's Width and Height; FromMetadata sets none of them.
        /// </summary>
        public int RawWidth { get; set; }

        public int RawHeight { get; set; }

        public int RawTopMargin { get; set; }

        public int RawLeftMargin { get; set; }

        /// <summary>
        /// Filled by parsing the aux:LensInfo XMP value in either factory. Parse exceptions are
        /// swallowed there, so a bad value leaves the previous one. GuessMissingLensMetadata can
        /// derive it from the lens model when it is still not valid.
        /// </summary>
        public LensInfo LensInfo { get; set; }

        /// <summary>
        /// 0 means unknown; FromLibRaw only takes the XMP value when LibRaw returned 0.
        /// </summary>
        public ulong LensID { get; set; }

        public Rational ApproximateFocusDistance { get; set; }

        public double SubjectDistance { get; set; }

        /// <summary>
        /// The three correction flags come from aux: XMP booleans and read false both when absent
        /// and when explicitly false.
        /// </summary>
        public bool DistortionCorrectionAlreadyApplied { get; set; }

        public bool LateralChromaticAberrationCorrectionAlreadyApplied { get; set; }

        public bool VignetteCorrectionAlreadyApplied { get; set; }

        /// <summary>
        /// The Creator* contact fields are set only from IPTC CreatorContactInfo entries, and
        /// CreatorJob only from AuthorsPosition in FromLibRaw. Blank entries are skipped, so those
        /// properties stay null.
        /// </summary>
        public string CreatorJob { get; set; }

        public string CreatorStreet { get; set; }

        public string CreatorCity { get; set; }

        public string CreatorRegion { get; set; }

        public string CreatorPostalCode { get; set; }

        public string CreatorCountry { get; set; }

        public string CreatorTelephone { get; set; }

        public string CreatorEmail { get; set; }

        public string CreatorUrl { get; set; }

        public string Label { get; set; }

        public bool? Good { get; set; }

        public string RightsUsageTerms { get; set; }

        public string CopyrightInfoURL { get; set; }

        public bool? CopyrightStatus { get; set; }

        public string City { get; set; }

        public string Region { get; set; }

        public string Country { get; set; }

        public string CountryCode { get; set; }

        /// <summary>
        /// A readable pair that FromMetadata builds only when both coordinates exist: two
        /// DMS-formatted GPSCoordinates strings joined by ", ", latitude first.
        /// </summary>
        public string GPS { get; set; }

        public string CreatorTool { get; set; }

        /// <summary>
        /// Turns empty or whitespace-only text into null, so the factories store one form of
        /// "absent". Non-blank input is returned unchanged and untrimmed, so " a " stays " a ".
        /// </summary>
        private static string NullIfNullOrWhiteSpace(string s)
        {
            if (!string.IsNullOrWhiteSpace(s))
                return s;
            else
                return null;
        }

        /// <summary>
        /// Fills gaps after a factory has run: it sets LensManufacturer from the start of
        /// LensModel, then tries to derive LensInfo from the model name. Values already present are
        /// not overwritten: the maker step needs an empty maker and a non-empty model, and the info
        /// step needs an invalid LensInfo. Calling it again gives the same result.
        /// </summary>
        public void GuessMissingLensMetadata()
        {
            // Prefixes are tested in order with case-insensitive StartsWith, the first hit wins,
            // and a model that matches none leaves the maker empty. Some branches accept several
            // prefixes for one maker name, for model strings that begin with a product line rather
            // than the maker. Where two prefixes share a first word, the earlier branch decides:
            // the long company-name prefix in the third branch catches those models before the
            // shorter prefix tested later for the same word is reached.
            if (string.IsNullOrEmpty(LensManufacturer) && !string.IsNullOrEmpty(LensModel))
            {
                if (LensModel.StartsWith("Canon", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Canon";
                }
                else if (LensModel.StartsWith("Nikon", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Nikon";
                }
                else if (LensModel.StartsWith("PENTAX", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("RICOH IMAGING COMPANY, LTD.", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Pentax";
                }
                else if (LensModel.StartsWith("Fujifilm", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Fujifilm";
                }
                else if (LensModel.StartsWith("Sony", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Sony";
                }
                else if (LensModel.StartsWith("Tamron", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Tamron";
                }
                else if (LensModel.StartsWith("Tokina", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Tokina";
                }
                else if (LensModel.StartsWith("Ricoh", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Ricoh";
                }
                else if (LensModel.StartsWith("Voigtlander", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Voigtlander";
                }
                else if (LensModel.StartsWith("Yongnuo", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Yongnuo";
                }
                else if (LensModel.StartsWith("Yuneec", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Yuneec";
                }
                else if (LensModel.StartsWith("Zeiss", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Zeiss";
                }
                else if (LensModel.StartsWith("ZY Optics", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "ZY Optics";
                }
                else if (LensModel.StartsWith("Venus Optics", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Venus Optics";
                }
                else if (LensModel.StartsWith("PhaseOne", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "PhaseOne";
                }
                else if (LensModel.StartsWith("Samyang", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Samyang";
                }
                else if (LensModel.StartsWith("Rokinon", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Rokinon";
                }
                else if (LensModel.StartsWith("Samsung", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Samsung";
                }
                else if (LensModel.StartsWith("Hasselblad", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Hasselblad";
                }
                else if (LensModel.StartsWith("Schneider", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Schneider";
                }
                else if (LensModel.StartsWith("Sigma", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("dp", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Sigma";
                }
                else if (LensModel.StartsWith("FED", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "FED";
                }
                else if (LensModel.StartsWith("SLR Magic", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "SLR Magic";
                }
                else if (LensModel.StartsWith("DxO", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "DxO";
                }
                else if (LensModel.StartsWith("Helios", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Helios";
                }
                else if (LensModel.StartsWith("HMD Global", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "HMD Global";
                }
                else if (LensModel.StartsWith("Huawei", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Huawei";
                }
                else if (LensModel.StartsWith("Google", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Google";
                }
                else if (LensModel.StartsWith("KMZ", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "KMZ";
                }
                else if (LensModel.StartsWith("IRIX", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "IRIX";
                }
                else if (LensModel.StartsWith("Leica", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Leica";
                }
                else if (LensModel.StartsWith("Lensbaby", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Lensbaby";
                }
                else if (LensModel.StartsWith("Lomography", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Lomography";
                }
                else if (LensModel.StartsWith("Mamiya", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Mamiya";
                }
                else if (LensModel.StartsWith("LGE", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "LGE";
                }
                else if (LensModel.StartsWith("OnePlus", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "OnePlus";
                }
                else if (LensModel.StartsWith("OOWA", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "OOWA";
                }
                else if (LensModel.StartsWith("Bebop", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("Anafi", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Parrot";
                }
                else if (LensModel.StartsWith("Minolta", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Minolta";
                }
                else if (LensModel.StartsWith("Moment", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Moment";
                }
                else if (LensModel.StartsWith("MS Optical", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "MS Optical";
                }
                else if (LensModel.StartsWith("FUSION", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("HERO", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "GoPro";
                }
                else if (LensModel.StartsWith("HandeVision", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "HandeVision";
                }
                else if (LensModel.StartsWith("Apple", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("iPhone", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("iPad", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Apple";
                }
                else if (LensModel.StartsWith("INSPIRE", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("Mavic", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("OSMO", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("PHANTOM", StringComparison.OrdinalIgnoreCase) ||
                         LensModel.StartsWith("ZENMUSE", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "DJI";
                }
                else if (LensModel.StartsWith("Bower", StringComparison.OrdinalIgnoreCase))
                {
                    LensManufacturer = "Bower";
                }
            }

            // Runs whether or not a maker was found. LensInfo is only replaced when
            // TryParseFromLensName succeeds, so an unparseable name leaves it as it was.
            if (!LensInfo.IsValid && !string.IsNullOrEmpty(LensModel) && LensInfo.TryParseFromLensName(LensModel, out var lensInfo))
            {
                LensInfo = lensInfo;
            }
        }

        /// <summary>
        /// Builds properties from a WPF metadata object. Anything other than BitmapMetadata, and
        /// PNG metadata, gives an instance holding only the constructor defaults. Values come from
        /// WIC queries: System.Photo.* names for camera and exposure values, and XMP paths under
        /// metadataPath for the rest. The whole read sits in one try, so an exception from any
        /// query or parse stops further reading, but the instance is still returned with everything
        /// assigned before the failure.
        /// </summary>
        public static ImageProperties FromMetadata(ImageMetadata imageMetadata)
        {
            var imageProperties = new ImageProperties();

            if (imageMetadata is BitmapMetadata bitmapMetadata)
            {
                // default reading path
                var metadataPath = "/xmp";

                // png not supported
                if (bitmapMetadata.Format == "png")
                    return imageProperties;

                // use XMP prefixed ifd when file is tiff
                // This needs to be checked before accessing IFD tags
                if (bitmapMetadata.Format == "tiff")
                    metadataPath = "/ifd/xmp";

                try
                {
                    imageProperties.Rating = bitmapMetadata.Rating;
                    // Blank basic values become null here; the dc: values read later may still
                    // replace them.
                    imageProperties.Title = NullIfNullOrWhiteSpace(bitmapMetadata.Title);
                    imageProperties.CameraManufacturer = NullIfNullOrWhiteSpace(bitmapMetadata.CameraManufacturer);
                    imageProperties.CameraModel = NullIfNullOrWhiteSpace(bitmapMetadata.CameraModel);

                    // Parsed with DateTime.TryParse under the current culture. A missing or
                    // unparseable value leaves the field at default, which the create-date
                    // fallback further down checks.
                    string dateTime = bitmapMetadata.DateTaken;
                    if (!string.IsNullOrEmpty(dateTime) &&
                        DateTime.TryParse(dateTime, out var dateTimeValue))
                    {
                        imageProperties.DateTaken = dateTimeValue;
                    }
                    imageProperties.Copyright = NullIfNullOrWhiteSpace(bitmapMetadata.Copyright);
                    imageProperties.Subject = NullIfNullOrWhiteSpace(bitmapMetadata.Subject);
                    imageProperties.Location = NullIfNullOrWhiteSpace(bitmapMetadata.Location);
                    if (imageProperties.Location == "/")     // Discard invalid location
                        imageProperties.Location = null;

                    if (bitmapMetadata.TryGetQuery("System.Photo.SubjectDistance", out double subjectDistance))
                    {
                        imageProperties.SubjectDistance = subjectDistance;
                    }

                    if (bitmapMetadata.TryGetQuery("System.Photo.FNumber", out double aperture))
                    {
                        // Math.Round with one digit uses round-half-to-even, so 5.599999 becomes
                        // 5.6 and the stored f-number has at most one decimal.
                        imageProperties.Aperture = Math.Round(aperture, 1);
                    }

                    if (bitmapMetadata.TryGetQuery("System.Photo.Aperture", out double apertureValue))
                    {
                        imageProperties.ApertureValue = Math.Round(apertureValue, 1);
                    }
                    else if (imageProperties.Aperture > 0)
                    {
                        // Derives the APEX value 2·log2(N) when the file has no explicit aperture
                        // value: f/2.8 gives ln 2.8 / ln 1.414 ≈ 2.97, and f/8 gives 6. It is
                        // skipped when no f-number was read, which leaves 0, and unlike the copied
                        // value it is not rounded.
                        imageProperties.ApertureValue = Math.Log(imageProperties.Aperture) / Math.Log(Math.Sqrt(2));
                    }

                    // The query reads an int, and the same variable is reused for
                    // FocalLengthInFilm, so both focal properties get whole numbers on this path.
                    if (bitmapMetadata.TryGetQuery("System.Photo.FocalLength", out int focalLength))
                    {
                        imageProperties.FocalLength = focalLength;
                    }

                    if (bitmapMetadata.TryGetQuery("System.Photo.FocalLengthInFilm", out focalLength))
                    {
                        imageProperties.FocalLengthIn35mmFormat = focalLength;
                    }

                    if (bitmapMetadata.TryGetQuery("System.Photo.ISOSpeed", out int isoSpeed))
                    {
                        imageProperties.ISOSpeed = isoSpeed;
                    }

                    if (bitmapMetadata.TryGetQuery("System.Photo.ExposureTime", out double exposureTime))
                    {
                        imageProperties.ShutterSpeed = exposureTime;
                    }

                    if (bitmapMetadata.TryGetQuery("System.Photo.LensManufacturer", out string lensManufacturer))
                    {
                        imageProperties.LensManufacturer = lensManufacturer;
                    }
                    // The XMP aux:Lens text is preferred; the System.Photo.LensModel query is only
                    // tried when the XMP query fails.
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/aux:Lens", out string lensModel))
                    {
                        imageProperties.LensModel = lensModel;
                    }
                    else if (bitmapMetadata.TryGetQuery("System.Photo.LensModel", out lensModel))
                    {
                        imageProperties.LensModel = lensModel;
                    }
                    // Spaces are removed before parsing, so "12 34" gives 1234. Any other
                    // non-digit, or a value beyond ulong range, makes TryParse fail and LensID
                    // stays 0.
                    if (bitmapMetadata.TryGetQuery("/xmp/aux:LensID", out string lensID) &&
                        ulong.TryParse(lensID.Replace(" ", ""), out var llID))
                    {
                        imageProperties.LensID = llID;
                    }
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/aux:LensInfo", out string lensInfo))
                    {
                        // A malformed LensInfo is swallowed here so that it does not end the
                        // remaining reads through the outer catch.
                        try
                        {
                            imageProperties.LensInfo = Telranix.SolneVo.Imaging.LensInfo.Parse(lensInfo);
                        }
                        catch (Exception) { }
                    }
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/aux:ApproximateFocusDistance", out string approximateFocusDistance))
                    {
                        // Unlike LensInfo, a Rational.Parse exception here is only caught by the
                        // outer handler, so every field read after this point stays unset for that
                        // image.
                        imageProperties.ApproximateFocusDistance = Rational.Parse(approximateFocusDistance);
                    }
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/aux:DistortionCorrectionAlreadyApplied", out bool distortionCorrectionAlreadyApplied))
                    {
                        imageProperties.DistortionCorrectionAlreadyApplied = distortionCorrectionAlreadyApplied;
                    }
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/aux:LateralChromaticAberrationCorrectionAlreadyApplied", out bool lateralChromaticAberrationCorrectionAlreadyApplied))
                    {
                        imageProperties.LateralChromaticAberrationCorrectionAlreadyApplied = lateralChromaticAberrationCorrectionAlreadyApplied;
                    }
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/aux:VignetteCorrectionAlreadyApplied", out bool vignetteCorrectionAlreadyApplied))
                    {
                        imageProperties.VignetteCorrectionAlreadyApplied = vignetteCorrectionAlreadyApplied;
                    }
                    
                    // The generic query yields the value as ExifOrientation directly; when it is
                    // missing the property keeps the enum's default value.
                    if (bitmapMetadata.TryGetQuery<ExifOrientation>("System.Photo.Orientation", out var orientation))
                    {
                        imageProperties.Orientation = orientation;
                    }

                    // One keyword entry may hold several comma-separated terms. TokenizerHelper
                    // gets a double quote and a comma, and each token it yields becomes its own
                    // keyword. Entries from this list are not checked for duplicates; only the
                    // dc:subject merge below filters them.
                    var keywords = bitmapMetadata.Keywords;
                    if (keywords?.Count > 0)
                    {
                        imageProperties.Keywords = new List<string>();

                        foreach (var keyword in keywords)
                        {
                            var tok = new TokenizerHelper(keyword, '\"', ',', false);
                            while (tok.NextToken(true))
                                imageProperties.Keywords.Add(tok.GetCurrentToken());
                        }
                    }

                    // The author collection is copied into a new list, so the dc:creator merge
                    // below starts from this copy.
                    var authors = bitmapMetadata.Author;
                    if (authors?.Count > 0)
                    {
                        imageProperties.Artist = new List<string>(authors);
                    }

                    // MetadataDate and ModifyDate only take values that parse; otherwise they stay
                    // default, and their getters fall back to the file once Path is set.
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmp:MetadataDate", out string metadataDate) &&
                        DateTime.TryParse(metadataDate, out var metadataDateTimeValue))
                    {
                        imageProperties.MetadataDate = metadataDateTimeValue;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmp:ModifyDate", out string modifyDate) &&
                        DateTime.TryParse(modifyDate, out var modifyDateTimeValue))
                    {
                        imageProperties.ModifyDate = modifyDateTimeValue;
                    }

                    // Fallback chain: xmp:CreateDate comes first, and DateCreated is only tried
                    // when the CreateDate query itself fails. If CreateDate exists but does not
                    // parse, DateCreated is not tried and DateTaken stays default. The getter call
                    // does not touch the file here because Path is still null.
                    if(imageProperties.DateTaken == default(DateTime))
                    {
                        if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmp:CreateDate", out string createDate))
                        {
                            if (DateTime.TryParse(createDate, out var createDateTimeValue))
                            {
                                imageProperties.DateTaken = createDateTimeValue;
                            }
                        }
                        else if(bitmapMetadata.TryGetQuery($"{metadataPath}/photoshop:DateCreated", out string photoshopDateCreated) &&
                                DateTime.TryParse(photoshopDateCreated, out var photoshopDateCreatedDateTimeValue))
                        {
                            imageProperties.DateTaken = photoshopDateCreatedDateTimeValue;
                        }
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/photoshop:City", out string city))
                    {
                        imageProperties.City = city;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/photoshop:State", out string region))
                    {
                        imageProperties.Region = region;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/photoshop:Country", out string country))
                    {
                        imageProperties.Country = country;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/photoshop:Headline", out string headline))
                    {
                        imageProperties.Headline = headline;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmpRights:Marked", out bool copyrightStatus))
                    {
                        imageProperties.CopyrightStatus = copyrightStatus;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmpDM:good", out bool good))
                    {
                        imageProperties.Good = good;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmp:Label", out string label))
                    {
                        imageProperties.Label = label;
                    }

                    // Latitude is read first as unsigned total degrees. Longitude is only read
                    // when a latitude exists, and hemisphere signs are applied only when both
                    // exist, so a lone latitude stays positive. A missing reference counts as
                    // North or East and causes no negation. Example: 33.86 with LatitudeRef South
                    // and 151.2 with no LongitudeRef give Latitude −33.86 and Longitude 151.2.
                    var gpsMetadata = GPSMetadata.Create(bitmapMetadata);

                    imageProperties.Latitude = gpsMetadata.Latitude?.TotalDegrees;

                    if (imageProperties.Latitude != null)
                    {
                        imageProperties.Longitude = gpsMetadata.Longitude?.TotalDegrees;

                        if (imageProperties.Longitude != null)
                        {
                            if ((gpsMetadata.LatitudeRef ?? GPSLatitudeRef.North) == GPSLatitudeRef.South)
                                imageProperties.Latitude = -imageProperties.Latitude;

                            if (((GPSLongitudeRef?)gpsMetadata.LongitudeRef ?? GPSLongitudeRef.East) == GPSLongitudeRef.West)
                                imageProperties.Longitude = -imageProperties.Longitude;

                            // Built from the already signed values, so the DMS text carries the
                            // hemisphere as a sign; latitude comes first.
                            imageProperties.GPS = new GPSCoordinates(imageProperties.Latitude.Value).ToString("DMS") + ", " + new GPSCoordinates(imageProperties.Longitude.Value).ToString("DMS");
                        }
                    }
                    // The IPTC sub-location overrides the basic Location read earlier, and the XMP
                    // Iptc4xmpCore:Location read below overrides both; the country code follows
                    // the same order. These IPTC paths are absolute and do not use metadataPath.
                    if (bitmapMetadata.TryGetQuery("/app13/irb/8bimiptc/iptc/Sub-location", out string location))
                    {
                        imageProperties.Location = location;
                    }

                    // The backslash in the query escapes the "/" inside the IPTC tag name, so WIC
                    // does not take it as a path separator.
                    if (bitmapMetadata.TryGetQuery("/app13/irb/8bimiptc/iptc/country\\/primary location code", out string cCode))
                    {
                        imageProperties.CountryCode = cCode;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/Iptc4xmpCore:Location", out location))
                    {
                        imageProperties.Location = location;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/Iptc4xmpCore:CountryCode", out cCode))
                    {
                        imageProperties.CountryCode = cCode;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmpRights:WebStatement", out string copyrightInfoURL))
                    {
                        imageProperties.CopyrightInfoURL = copyrightInfoURL;
                    }

                    // Language-alternative values come back as a nested BitmapMetadata block.
                    // Querying "/x-default" picks the default-language entry and ignores other
                    // languages; description, rights and title below work the same way.
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmpRights:UsageTerms", out BitmapMetadata rightsUsageTerms) &&
                        rightsUsageTerms.TryGetQuery("/x-default", out string rights))
                    {
                        imageProperties.RightsUsageTerms = rights;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/dc:description", out BitmapMetadata description) &&
                        description.TryGetQuery("/x-default", out string descriptionText))
                    {
                        imageProperties.Description = descriptionText;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/dc:rights", out BitmapMetadata rights2) &&
                        rights2.TryGetQuery("/x-default", out string rightsText))
                    {
                        imageProperties.Copyright = rightsText;
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/dc:title", out BitmapMetadata title) &&
                        title.TryGetQuery("/x-default", out string titleText))
                    {
                        imageProperties.Title = titleText;
                    }

                    // Enumerating the nested block yields one query string per array item.
                    // Existing authors are kept first, and an item is only added if it is
                    // non-blank and not already present by exact, case-sensitive comparison.
                    // Example: Author ["A"] and dc:creator ["A", "B"] give ["A", "B"]. The
                    // (string) cast throws for a non-string item, which ends the read through the
                    // outer catch.
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/dc:creator", out BitmapMetadata creator))
                    {
                        var artists = new List<string>();
                        if (imageProperties.Artist?.Count > 0)
                        {
                            artists.AddRange(imageProperties.Artist);
                        }
                        foreach (var creatorQuery in creator)
                        {
                            var artist = (string)creator.GetQuery(creatorQuery);
                            if (!string.IsNullOrWhiteSpace(artist) && !artists.Contains(artist))
                                artists.Add(artist);
                        }
                        imageProperties.Artist = artists;
                    }


                    // The same merge for keywords, except that each dc:subject item is also split
                    // with TokenizerHelper, so one item "x, y" can add two keywords; blank tokens
                    // and exact duplicates of earlier keywords are dropped.
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/dc:subject", out BitmapMetadata subject))
                    {
                        var mergedKeywords = new List<string>();
                        if (imageProperties.Keywords?.Count > 0)
                        {
                            mergedKeywords.AddRange(imageProperties.Keywords);
                        }
                        foreach (var subjectQuery in subject)
                        {
                            var tok = new TokenizerHelper((string)subject.GetQuery(subjectQuery), '\"', ',', false);
                            while (tok.NextToken(true))
                            {
                                var keyword = tok.GetCurrentToken();
                                if (!string.IsNullOrWhiteSpace(keyword) && !mergedKeywords.Contains(keyword))
                                    mergedKeywords.Add(keyword);
                            }
                        }
                        imageProperties.Keywords = mergedKeywords;
                    }

                    // Each contact field arrives as a child query whose full path, with leading
                    // slash and namespace prefix, is compared against fixed names; unknown
                    // children and blank values are ignored, and a later matching child overwrites
                    // an earlier one.
                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/Iptc4xmpCore:CreatorContactInfo", out BitmapMetadata CreatorContactInfo))
                    {
                         foreach (var contactQuery in CreatorContactInfo)
                        {
                            string contactValue = (string)CreatorContactInfo.GetQuery(contactQuery);
                            if(!string.IsNullOrWhiteSpace(contactValue))
                            {
                                if (contactQuery == "/Iptc4xmpCore:CiAdrExtadr")
                                    imageProperties.CreatorStreet = contactValue;
                                else if (contactQuery == "/Iptc4xmpCore:CiAdrCity")
                                    imageProperties.CreatorCity =contactValue;
                                else if (contactQuery == "/Iptc4xmpCore:CiAdrRegion")
                                    imageProperties.CreatorRegion = contactValue;
                                else if (contactQuery == "/Iptc4xmpCore:CiAdrPcode")
                                    imageProperties.CreatorPostalCode = contactValue;
                                else if (contactQuery == "/Iptc4xmpCore:CiAdrCtry")
                                    imageProperties.CreatorCountry = contactValue;
                                else if (contactQuery == "/Iptc4xmpCore:CiTelWork")
                                    imageProperties.CreatorTelephone = contactValue;
                                else if (contactQuery == "/Iptc4xmpCore:CiEmailWork")
                                    imageProperties.CreatorEmail = contactValue;
                                else if (contactQuery == "/Iptc4xmpCore:CiUrlWork")
                                    imageProperties.CreatorUrl = contactValue;
                            }
                        }
                    }

                    if (bitmapMetadata.TryGetQuery($"{metadataPath}/xmp:CreatorTool", out string creatorTool))
                    {
                        imageProperties.CreatorTool = creatorTool;
                    }
                }
                catch (Exception)
                {
                }
            }

            // Also reached for non-bitmap metadata and for PNG before the try, returning the bare
            // instance.
            return imageProperties;
        }

        /// <summary>
        /// Formats a three-part coordinate of packed rationals as a degrees-minutes-seconds string.
        /// Part 0 is printed as the first figure. Part 1 is split into its whole part and a
        /// fraction, and the fraction is turned into sixtieths and added to part 2's value.
        /// Example: parts worth 10, 30.5 and 12 give 10° 30' 42". The array needs at least three
        /// entries.
        /// </summary>
        private static string ConvertGPSFormatString(ulong[] gps, out bool isBelowZero)
        {
            double part1 = GetRealValueFromULongCoord(gps[0]);
            isBelowZero = part1 < 0;

            double decimalValue = GetRealValueFromULongCoord(gps[1]);
            int degrees = (int)Math.Floor(decimalValue);
            double minDecimal = decimalValue - degrees;
            minDecimal *= 60;

            double seconds = GetRealValueFromULongCoord(gps[2]) + minDecimal;

            // we need . as separator
            return $"{part1}° {degrees}' {seconds}\"".Replace(",", ".");
        }

        /// <summary>
        /// Splits the 64-bit value into two unsigned 32-bit halves and divides the low half by the
        /// high half, as numerator over denominator. Example: high 100 and low 4567 give 45.67. The
        /// division is done in double, so a zero high half gives infinity, or NaN when both halves
        /// are zero, instead of throwing.
        /// </summary>
        private static double GetRealValueFromULongCoord(ulong value)
        {
            ulong decimalPartOnly = value & (0x00000000ffffffff);
            ulong nonDecValue = (value & (0xffffffff00000000)) >> 32;

            return Convert.ToDouble(decimalPartOnly) / Convert.ToDouble(nonDecValue);
        }

        /// <summary>
        /// Builds raw-file properties from an opened LibRaw processor, then overlays values from
        /// its XMP packet. Unlike FromMetadata, any exception discards the partly filled instance
        /// and returns null, so callers must check for null. Precedence depends on the field:
        /// LibRaw wins for the lens model and a non-zero lens ID, while XMP replaces the LibRaw
        /// artist and supplies the text fields LibRaw lacks.
        /// </summary>
        public static ImageProperties FromLibRaw(RawProcessor libRaw)
        {
            var imageProperties = new ImageProperties(true);

            try
            {
                imageProperties.CameraManufacturer = NullIfNullOrWhiteSpace(libRaw.Make);
                imageProperties.CameraModel = NullIfNullOrWhiteSpace(libRaw.Model);

                // This single-entry list is replaced later if the XMP packet has a dc:creator
                // list.
                string author = libRaw.Artist;
                if (!string.IsNullOrWhiteSpace(author))
                {
                    imageProperties.Artist = new List<string>(new[] { author });
                }

                // Adding 0.5 before truncating rounds positive speeds to the nearest whole number:
                // 99.6 becomes 100 and 100.4 stays 100.
                imageProperties.ISOSpeed = (int)(libRaw.ISOSpeed + 0.5f);
                imageProperties.Aperture = Math.Round(libRaw.Aperture, 1);
                // The same APEX derivation as in FromMetadata; f/5.6 gives about 4.97. With no
                // aperture reported, ApertureValue stays 0.
                if (imageProperties.Aperture > 0)
                {
                    imageProperties.ApertureValue = Math.Log(imageProperties.Aperture) / Math.Log(Math.Sqrt(2));
                }

                imageProperties.BitDepth = libRaw.RawBps;
                imageProperties.FocalLength = libRaw.FocalLength;
                imageProperties.FocalLengthIn35mmFormat = libRaw.FocalLengthIn35mmFormat;
                // The Unix timestamp is always converted to local time. A timestamp of 0 gives a
                // date around 1970-01-01, not default(DateTime). In that case the XMP create dates
                // further down will not replace it.
                imageProperties.DateTaken = DateTimeOffset.FromUnixTimeSeconds(libRaw.Timestamp).LocalDateTime;
  
                // Blank LibRaw strings become null, so the XMP aux:Lens attribute below can fill
                // an empty model.
                imageProperties.LensManufacturer = NullIfNullOrWhiteSpace(libRaw.LensMake);
                imageProperties.LensModel = NullIfNullOrWhiteSpace(libRaw.LensModel);
                // 0 from LibRaw lets the XMP aux:LensID attribute fill the value later.
                imageProperties.LensID = libRaw.LensID;

                // Only this factory sets Width and Height; they stay 0 for images read through
                // FromMetadata.
                imageProperties.Width = libRaw.Width;
                imageProperties.Height = libRaw.Height;
                imageProperties.ShutterSpeed = libRaw.ShutterSpeed;

                imageProperties.LensFormat = libRaw.LensMnLensFormat;
                imageProperties.LensMount = libRaw.LensMnLensMount;
                imageProperties.CameraFormat = libRaw.LensMnCameraFormat;
                imageProperties.CameraMount = libRaw.LensMnCameraMount;
                imageProperties.CameraMaker = libRaw.CameraMaker;
                imageProperties.RawWidth = libRaw.RawWidth;
                imageProperties.RawHeight = libRaw.RawHeight;
                imageProperties.RawTopMargin = libRaw.RawTopMargin;
                imageProperties.RawLeftMargin = libRaw.RawLeftMargin;

                // Camera and lens share the same two tables. Each lookup uses TryGetValue, so a
                // value missing from a table leaves its name null.
                if (s_LibRawCameraMounts.TryGetValue(imageProperties.CameraMount, out string cameraMount))
                {
                    imageProperties.CameraMountName = cameraMount;
                }
                if (s_LibRawCameraFormats.TryGetValue(imageProperties.CameraFormat, out string cameraFormat))
                {
                    imageProperties.CameraFormatName = cameraFormat;
                }
                if (s_LibRawCameraMounts.TryGetValue(imageProperties.LensMount, out string lensMount))
                {
                    imageProperties.LensMountName = lensMount;
                }
                if (s_LibRawCameraFormats.TryGetValue(imageProperties.LensFormat, out string lensFormat))
                {
                    imageProperties.LensFormatName = lensFormat;
                }



                // The packet is only parsed when non-empty. Malformed XML throws from LoadXml and,
                // through the outer catch, makes the whole method return null.
                string xmpData = libRaw.XMPData;
                if (!string.IsNullOrEmpty(xmpData))
                {
                    var xmpDoc = new XmlDocument();
                    // Clearing the resolver keeps LoadXml from resolving external references in
                    // the packet.
                    xmpDoc.XmlResolver = null;
                    xmpDoc.LoadXml(xmpData);
                    // Only the first rdf:Description element is read. Simple properties sit in its
                    // attributes and structured ones in child elements, which the second loop
                    // handles.
                    var xmpDescriptions = xmpDoc.GetElementsByTagName("rdf:Description");
                    if (xmpDescriptions != null && xmpDescriptions.Count > 0)
                    {
                        var xmpDescription = xmpDescriptions[0];
                        // Attribute names are matched literally with their prefixes, so a packet
                        // that uses another prefix for the same namespace is not recognised. Blank
                        // values are skipped, which keeps earlier values such as LibRaw's lens
                        // data.
                        foreach (XmlAttribute xmpAttribute in xmpDescription.Attributes)
                        {
                            if (!string.IsNullOrWhiteSpace(xmpAttribute.Value))
                            {
                                if (xmpAttribute.Name == "xmp:Label")
                                {
                                    imageProperties.Label = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "xmp:CreatorTool")
                                {
                                    imageProperties.CreatorTool = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "xmp:MetadataDate")
                                {
                                    // An unparseable MetadataDate leaves the field default, so its
                                    // getter keeps the file fallback.
                                    if (DateTime.TryParse(xmpAttribute.Value, out var dt))
                                        imageProperties.MetadataDate = dt;
                                }
                                else if (xmpAttribute.Name == "aux:LensInfo")
                                {
                                    try
                                    {
                                        imageProperties.LensInfo = Telranix.SolneVo.Imaging.LensInfo.Parse(xmpAttribute.Value);
                                    }
                                    catch (Exception)
                                    { }
                                }
                                else if (xmpAttribute.Name == "aux:Lens")
                                {
                                    // LibRaw's lens model wins; the XMP text is only used when
                                    // LibRaw gave none.
                                    if (string.IsNullOrEmpty(imageProperties.LensModel))
                                        imageProperties.LensModel = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "aux:ApproximateFocusDistance")
                                {
                                    // A Rational.Parse exception is not caught here and ends the
                                    // method with null through the outer catch.
                                    imageProperties.ApproximateFocusDistance = Rational.Parse(xmpAttribute.Value);
                                }
                                else if (xmpAttribute.Name == "aux:DistortionCorrectionAlreadyApplied")
                                {
                                    if (bool.TryParse(xmpAttribute.Value, out var distortionCorrectionAlreadyApplied))
                                        imageProperties.DistortionCorrectionAlreadyApplied = distortionCorrectionAlreadyApplied;
                                }
                                else if (xmpAttribute.Name == "aux:LateralChromaticAberrationCorrectionAlreadyApplied")
                                {
                                    if (bool.TryParse(xmpAttribute.Value, out var lateralChromaticAberrationCorrectionAlreadyApplied))
                                        imageProperties.LateralChromaticAberrationCorrectionAlreadyApplied = lateralChromaticAberrationCorrectionAlreadyApplied;
                                }
                                else if (xmpAttribute.Name == "aux:VignetteCorrectionAlreadyApplied")
                                {
                                    if (bool.TryParse(xmpAttribute.Value, out var vignetteCorrectionAlreadyApplied))
                                        imageProperties.VignetteCorrectionAlreadyApplied = vignetteCorrectionAlreadyApplied;
                                }
                                else if (xmpAttribute.Name == "aux:LensID")
                                {
                                    // The XMP lens ID is only taken when LibRaw reported 0; spaces
                                    // are removed first, as in FromMetadata.
                                    if (imageProperties.LensID == 0 &&
                                        ulong.TryParse(xmpAttribute.Value.Replace(" ", ""), out var llID))
                                    {
                                        imageProperties.LensID = llID;
                                    }
                                }
                                else if (xmpAttribute.Name == "xmp:Rating")
                                {
                                    // Rating is only changed by a value that parses as an int;
                                    // otherwise it stays 0.
                                    if (int.TryParse(xmpAttribute.Value, out int rating))
                                        imageProperties.Rating = rating;
                                }
                                else if (xmpAttribute.Name == "xmpDM:good")
                                {
                                    if (bool.TryParse(xmpAttribute.Value, out bool good))
                                        imageProperties.Good = good;
                                }
                                else if (xmpAttribute.Name == "xmp:CreateDate" || xmpAttribute.Name == "photoshop:DateCreated")
                                {
                                    // Both create-date attributes share this branch; whichever
                                    // parses first fills DateTaken, and the default check then
                                    // skips the other. The getter's file fallback does nothing
                                    // here because Path is still null.
                                    if (imageProperties.DateTaken == default(DateTime) && 
                                        !string.IsNullOrEmpty(xmpAttribute.Value) &&
                                        DateTime.TryParse(xmpAttribute.Value, out var dateTimeValue))
                                        imageProperties.DateTaken = dateTimeValue;
                                }
                                else if (xmpAttribute.Name == "xmpRights:Marked")
                                {
                                    if (bool.TryParse(xmpAttribute.Value, out var copyrightStatus))
                                        imageProperties.CopyrightStatus = copyrightStatus;
                                }
                                else if (xmpAttribute.Name == "xmpRights:WebStatement")
                                {
                                    imageProperties.CopyrightInfoURL = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "Iptc4xmpCore:Sub-location")
                                {
                                    imageProperties.Location = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "photoshop:City")
                                {
                                    imageProperties.City = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "photoshop:State")
                                {
                                    imageProperties.Region = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "photoshop:Country")
                                {
                                    imageProperties.Country = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "Iptc4xmpCore:CountryCode")
                                {
                                    imageProperties.CountryCode = xmpAttribute.Value;
                                }
                                else if (xmpAttribute.Name == "photoshop:AuthorsPosition")
                                {
                                    imageProperties.CreatorJob = xmpAttribute.Value;
                                }
                            }
                        }

                        // Structured values: contact info is stored as attributes of a nested
                        // element, while rights, description, subject, title and creator each hold
                        // an RDF container as their first child, whose items are read below.
                        foreach (XmlNode node in xmpDescription.ChildNodes)
                        {
                            if (node.Name == "Iptc4xmpCore:CreatorContactInfo")
                            {
                                // Matches each nested attribute by its full prefixed name and
                                // skips blank or unknown ones, as the packet's flat attributes are
                                // handled above.
                                foreach (XmlAttribute xmpAttribute in node.Attributes)
                                {                                    
                                    if (!string.IsNullOrWhiteSpace(xmpAttribute.Value))
                                    {
                                        if (xmpAttribute.Name == "Iptc4xmpCore:CiAdrExtadr")
                                        {
                                            imageProperties.CreatorStreet = xmpAttribute.Value;
                                        }
                                        else if (xmpAttribute.Name == "Iptc4xmpCore:CiAdrCity")
                                        {
                                            imageProperties.CreatorCity = xmpAttribute.Value;
                                        }
                                        else if (xmpAttribute.Name == "Iptc4xmpCore:CiAdrRegion")
                                        {
                                            imageProperties.CreatorRegion = xmpAttribute.Value;
                                        }
                                        else if (xmpAttribute.Name == "Iptc4xmpCore:CiAdrPcode")
                                        {
                                            imageProperties.CreatorPostalCode = xmpAttribute.Value;
                                        }
                                        else if (xmpAttribute.Name == "Iptc4xmpCore:CiAdrCtry")
                                        {
                                            imageProperties.CreatorCountry = xmpAttribute.Value;
                                        }
                                        else if (xmpAttribute.Name == "Iptc4xmpCore:CiTelWork")
                                        {
                                            imageProperties.CreatorTelephone = xmpAttribute.Value;
                                        }
                                        else if (xmpAttribute.Name == "Iptc4xmpCore:CiEmailWork")
                                        {
                                            imageProperties.CreatorEmail = xmpAttribute.Value;
                                        }
                                        else if (xmpAttribute.Name == "Iptc4xmpCore:CiUrlWork")
                                        {
                                            imageProperties.CreatorUrl = xmpAttribute.Value;
                                        }
                                    }
                                }
                            }
                            else if (node.Name == "xmpRights:UsageTerms" && node.FirstChild != null)
                            {
                                // node.FirstChild is the container element, because XmlDocument
                                // drops whitespace-only text between elements by default, and its
                                // first item supplies the value. The loop breaks after one item,
                                // so only the first language alternative is kept. An element item
                                // has a null Value, so InnerText is used: an Alt list whose single
                                // li holds "Free use" gives "Free use".
                                foreach (XmlNode childNode in node.FirstChild.ChildNodes)
                                {
                                    imageProperties.RightsUsageTerms = NullIfNullOrWhiteSpace(childNode.Value ?? childNode.InnerText);
                                    break;
                                }
                            }
                            else if (node.Name == "dc:description" && node.FirstChild != null)
                            {
                                foreach (XmlNode childNode in node.FirstChild.ChildNodes)
                                {
                                    imageProperties.Description = NullIfNullOrWhiteSpace(childNode.Value ?? childNode.InnerText);
                                    break;
                                }
                            }
                            else if (node.Name == "dc:subject" && node.FirstChild != null)
                            {
                                // Every list item is kept except blank ones, and the result
                                // replaces Keywords outright without duplicate filtering; an empty
                                // list leaves Keywords as an empty list rather than null.
                                var keywords = new List<string>();
                                foreach (XmlNode childNode in node.FirstChild.ChildNodes)
                                {
                                    var keyword = NullIfNullOrWhiteSpace(childNode.Value ?? childNode.InnerText);
                                    if (keyword != null)
                                        keywords.Add(keyword);
                                }
                                imageProperties.Keywords = keywords.ToList();
                            }
                            else if (node.Name == "dc:title" && node.FirstChild != null)
                            {
                                foreach (XmlNode childNode in node.FirstChild.ChildNodes)
                                {
                                    imageProperties.Title = NullIfNullOrWhiteSpace(childNode.Value ?? childNode.InnerText);
                                    break;
                                }
                            }
                            else if (node.Name == "dc:creator" && node.FirstChild != null)
                            {
                                // The same collection for artists; it replaces the single artist
                                // taken from LibRaw earlier, even when the XMP list turns out
                                // empty.
                                var artists = new List<string>();
                                foreach (XmlNode childNode in node.FirstChild.ChildNodes)
                                {
                                    var artist = NullIfNullOrWhiteSpace(childNode.Value ?? childNode.InnerText);
                                    if (artist != null)
                                        artists.Add(artist);
                                }
                                imageProperties.Artist = artists.ToList();
                            }
                            else if (node.Name == "dc:rights" && node.FirstChild != null)
                            {
                                foreach (XmlNode childNode in node.FirstChild.ChildNodes)
                                {
                                    imageProperties.Copyright = NullIfNullOrWhiteSpace(childNode.Value ?? childNode.InnerText);
                                    break;
                                }
                            }
                        }
                    }
                }
                return imageProperties;
            }
            catch (Exception)
            {

            }
            // Reached only when an exception was caught above.
            return null;
        }

        /// <summary>
        /// Avoids printing the maker twice when the model already names it. Contains is
        /// case-sensitive, so model "X 100" with maker "X" returns "X 100" alone, while maker "x"
        /// would be joined in front. Otherwise both parts go to StringExtensions.SmartJoin with a
        /// space. It is recomputed on every read.
        /// </summary>
        public string Camera
        {
            get
            {
                if (CameraModel != null && CameraManufacturer != null && CameraModel.Contains(CameraManufacturer))
                    return CameraModel;
                return StringExtensions.SmartJoin(" ", CameraManufacturer, CameraModel);
            }
        }

        /// <summary>
        /// The same rule for the lens maker and lens model.
        /// </summary>
        public string Lens
        {
            get
            {
                if (LensModel != null && LensManufacturer != null && LensModel.Contains(LensManufacturer))
                    return LensModel;
                return StringExtensions.SmartJoin(" ", LensManufacturer, LensModel);
            }
        }

        /// <summary>
        /// Joins the raw model, not the Lens property, with the formatted focal length using " @ ".
        /// </summary>
        public string LensFocal
        {
            get
            {
                return StringExtensions.SmartJoin(" @ ", LensModel, FocalLength.ToFocalLengthString(1f));
            }
        }

        /// <summary>
        /// Shutter speed, f-number and ISO are formatted by their extension methods and joined with
        /// ", ", recomputed from the current values on every read.
        /// </summary>
        public string Exposure
        {
            get
            {
                return StringExtensions.SmartJoin(", ", ShutterSpeed.ToShutterSpeedString(true), Aperture.ToApertureString(), ISOSpeed.ToISOString());
            }
        }
        
        /// <summary>
        /// Built from the same three values with the same arguments as Exposure, so both return
        /// equal strings.
        /// </summary>
        public string ExposureFour
        {
            get
            {
                return StringExtensions.SmartJoin(", ", ShutterSpeed.ToShutterSpeedString(true), Aperture.ToApertureString(), ISOSpeed.ToISOString());
            }
        }

        public DateTime SystemDate { get; private set; }
    }
}
