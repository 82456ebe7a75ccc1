using System;

namespace Telranix.SolneVo.Imaging;
/// <summary>
/// Channel to use
/// </summary>
public enum BitmapChannel
{
    /// <summary>
    /// Red, green and blue
    /// </summary>
    RGB,

    /// <summary>
    /// Red channel
    /// </summary>
    Red,
    /// <summary>
    /// Green channel
    /// </summary>
    Green,
    /// <summary>
    /// Blue channel
    /// </summary>
    Blue,
    /// <summary>
    /// Alpha channel
    /// </summary>
    Alpha,

    /// <summary>
    /// Yellow channel
    /// </summary>
    Yellow,
    /// <summary>
    /// Cyan channel
    /// </summary>
    Cyan,
    /// <summary>
    /// Magenta channel
    /// </summary>
    Magenta,
    /// <summary>
    /// Black channel
    /// </summary>
    Black,

    /// <summary>
    /// Luminance channel
    /// </summary>
    Y,
    /// <summary>
    /// Blue chromatic channel
    /// </summary>
    U,
    /// <summary>
    /// Red chromatic channel
    /// </summary>
    V,

    /// <summary>
    /// Red chromatic channel
    /// </summary>
    Cr,
    /// <summary>
    /// Blue chromatic channel
    /// </summary>
    Cb,

    /// <summary>
    /// L*a*b* luminance channel
    /// </summary>
    L,
    /// <summary>
    /// L*a*b* a-channel
    /// </summary>
    A,
    /// <summary>
    /// L*a*b* b-chanel
    /// </summary>
    B,

    /// <summary>
    /// L*a*b* mean
    /// </summary>
    Mean,
    /// <summary>
    /// L*a*b* variance
    /// </summary>
    Variance,
    /// <summary>
    /// L*a*b* sigma
    /// </summary>
    Sigma
}

/// <summary>
/// Bit depth of grayscale images.
/// </summary>
public enum GrayBitDepth
{
    /// <summary>
    /// 8 bits per pixel.
    /// </summary>
    EightBit = 1,

    /// <summary>
    /// 16 bits per pixel.
    /// </summary>
    SixteenBit = 2,

    /// <summary>
    /// 32 bits per pixel.
    /// </summary>
    ThirtyTwoBit = 4
}

/// <summary>
/// Panoramic and Square are listed separately from Landscape and Portrait, so the code that picks a
/// value decides which one wins when several could apply.
/// </summary>
public enum ImageOrientation
{
    /// <summary>
    /// The image's width is greater than its height
    /// </summary>
    Landscape,

    /// <summary>
    /// The image's height is greater than its width.
    /// </summary>
    Portrait,

    /// <summary>
    /// The image's height and width are identical.
    /// </summary>
    Square,

    /// <summary>
    /// Image width is 2.25 times greater than its height.
    /// </summary>
    Panoramic,

    /// <summary>
    /// Orientation not set.
    /// </summary>
    Unset
}

/// <summary>
/// Algorithms usages to optimize processing
/// </summary>
public enum CodePath
{
    /// <summary>
    /// Managed generic processing
    /// </summary>
    CSharp,

    /// <summary>
    /// Native generic processing
    /// </summary>
    Cpp,

    /// <summary>
    /// Native SSE2 optimisations if supported
    /// </summary>
    SSE,

    /// <summary>
    /// Native AVX/AVX2 optimisations if supported
    /// </summary>
    AVX,

    /// <summary>
    /// Native C++AMP optimisations if available
    /// </summary>
    CppAMP,

    /// <summary>
    /// Native OpenCL optimisations if available
    /// </summary>
    OpenCL
}

public enum Domain
{
    Lin,
    Log,
}

public enum ExposureProgram : ulong
{
    PHOTO_EXPOSUREPROGRAM_UNKNOWN = 0,
    PHOTO_EXPOSUREPROGRAM_MANUAL = 1,
    PHOTO_EXPOSUREPROGRAM_NORMAL = 2,
    PHOTO_EXPOSUREPROGRAM_APERTURE = 3,
    PHOTO_EXPOSUREPROGRAM_SHUTTER = 4,
    PHOTO_EXPOSUREPROGRAM_CREATIVE = 5,
    PHOTO_EXPOSUREPROGRAM_ACTION = 6,
    PHOTO_EXPOSUREPROGRAM_PORTRAIT = 7,
    PHOTO_EXPOSUREPROGRAM_LANDSCAPE = 8,
}

public enum FlashMode
{
    PHOTO_FLASH_NONE = 0,
    PHOTO_FLASH_FLASH = 1,
    PHOTO_FLASH_WITHOUTSTROBE = 5,
    PHOTO_FLASH_WITHSTROBE = 7,
}

public enum LightSource : ulong
{
    PHOTO_LIGHTSOURCE_UNKNOWN = 0,
    PHOTO_LIGHTSOURCE_DAYLIGHT = 1,
    PHOTO_LIGHTSOURCE_FLUORESCENT = 2,
    PHOTO_LIGHTSOURCE_TUNGSTEN = 3,
    PHOTO_LIGHTSOURCE_STANDARD_A = 17,
    PHOTO_LIGHTSOURCE_STANDARD_B = 18,
    PHOTO_LIGHTSOURCE_STANDARD_C = 19,
    PHOTO_LIGHTSOURCE_D55 = 20,
    PHOTO_LIGHTSOURCE_D65 = 21,
    PHOTO_LIGHTSOURCE_D75 = 22,
}

/// <summary>
/// Indicates the type of combining Function between multiple graphics elements
/// that make up a mask path.
/// </summary>
/// <remarks>
/// This is the exact equivalent of the Combine Modes in Microsoft's
/// implementation of Geometrys in .NET.
/// </remarks>
public enum AdjustmentsMaskCombineMode
{
    /// <summary>
    /// Creates the union of path1 and path2 by taking all of the area contained in path1
    /// and path2 and leaving out the overlapping region.
    /// </summary>
    Union,

    /// <summary>
    /// Creates the intersection of path1 and path 2 by taking all of the area
    /// that is contained inside both path1 and path2 and leaving out the
    /// non-overlapping region.
    /// </summary>
    Intersect,

    /// <summary>
    /// Removes the area of path 2 from path 1.
    /// </summary>
    Exclude = 3,

    /// <summary>
    /// Creates a new mask region.
    /// </summary>
    New,
}

/// <summary>
/// Intended usages of the alpha channel in pixels
/// </summary>
public enum AlphaChannelUsage
{
    /// <summary>
    /// Alpha channel contains opacity information
    /// </summary>
    Transparency,

    /// <summary>
    /// Alpha channel contains mask information
    /// </summary>
    LuminosityMask,

    /// <summary>
    /// Alpha channel is not used
    /// </summary>
    Unused,

    /// <summary>
    /// Alpha channel goes through the filter like the colour channels
    /// </summary>
    PropagateChannel,

    // Other spellings used by callers: the alpha channel holds opacity and is left untouched.
    UseAlphaChannel = Transparency,
    IgnoreAlpha = Transparency,
}

public enum MeteringMode : uint
{
    PHOTO_METERINGMODE_UNKNOWN = 0,
    PHOTO_METERINGMODE_AVERAGE = 1,
    PHOTO_METERINGMODE_CENTER = 2,
    PHOTO_METERINGMODE_SPOT = 3,
    PHOTO_METERINGMODE_MULTISPOT = 4,
    PHOTO_METERINGMODE_PATTERN = 5,
    PHOTO_METERINGMODE_PARTIAL = 6,
}

public enum ColorRemapping
{
    Rgb,
    Lum,

    // The name Algorithms uses for Rgb: the colour channels are filtered directly.
    Std = Rgb,
}

public enum HistCompMethods
{
    HISTCMP_CORREL,
    HISTCMP_CHISQR,
    HISTCMP_INTERSECT,
    HISTCMP_BHATTACHARYYA,
    /// <summary>
    /// Alias of HISTCMP_BHATTACHARYYA with the same value 3. The counting continues from it, so
    /// HISTCMP_CHISQR_ALT is 4 and HISTCMP_KL_DIV is 5.
    /// </summary>
    HISTCMP_HELLINGER = HISTCMP_BHATTACHARYYA,
    HISTCMP_CHISQR_ALT,
    HISTCMP_KL_DIV,
}

/// <summary>
/// Not every value here is a separate bit. The low values form one numbered kind, for example
/// CUBIC2P_BSPLINE 5 equals NN|CUBIC. Only the top three values are single-bit modifiers meant to
/// be OR-ed onto a kind.
/// </summary>
[Flags]
public enum Inter
{
    IPPI_INTER_NN = 1,
    IPPI_INTER_LINEAR = 2,
    IPPI_INTER_CUBIC = 4,
    IPPI_INTER_CUBIC2P_BSPLINE = 5,  /* two-parameter cubic filter (B=1, C=0) */
    IPPI_INTER_CUBIC2P_CATMULLROM = 6,  /* two-parameter cubic filter (B=0, C=1/2) */
    IPPI_INTER_CUBIC2P_B05C03 = 7,  /* two-parameter cubic filter (B=1/2, C=3/10) */
    IPPI_INTER_SUPER = 8,
    IPPI_INTER_LANCZOS = 16,

    IPPI_ANTIALIASING = 1 << 29,
    IPPI_SUBPIXEL_EDGE = 1 << 30,
    /// <summary>
    /// 1 &lt;&lt; 31 is int.MinValue in an int-backed enum, so this value is negative when read as
    /// an integer.
    /// </summary>
    IPPI_SMOOTH_EDGE = 1 << 31, /* 0x80000000 */
}

public enum IppiInterpolationType
{
    ippNearest = 1,
    ippLinear = 2,
    ippCubic = 6,
    ippLanczos = 16,
    /// <summary>
    /// Hahn is 0, so a zero-initialized value of this type means Hahn, not "unset".
    /// </summary>
    ippHahn = 0,
    ippSuper = 8,

    // Other spellings used by callers.
    Nearest = ippNearest,
    InterNearest = ippNearest,
    Linear = ippLinear,
    InterLinear = ippLinear,
    Cubic = ippCubic,
    CUBIC = ippCubic,
    iCubic = ippCubic,
    IppCubic = ippCubic,
    IPPI_INTER_CUBIC = ippCubic,
    IppiInterpolationCubic = ippCubic,
    InterCubic2PCatmullRom = ippCubic,
    Lanczos = ippLanczos,
    LANCZOS = ippLanczos,
    Super = ippSuper,
    SUPER = ippSuper,
    InterSuper = ippSuper,
    IPPI_INTER_SUPER = ippSuper,
}

public enum IppiDitherType
{
    ippDitherNone,
    ippDitherFS,
    ippDitherJJN,
    ippDitherStucki,
    ippDitherBayer,
}

public enum IppHintAlgorithm
{
    ippAlgHintNone,
    ippAlgHintFast,
    ippAlgHintAccurate,
}

public enum IppCmpOp
{
    ippCmpLess,
    ippCmpLessEq,
    ippCmpEq,
    ippCmpGreaterEq,
    ippCmpGreater,

    GreaterEq = ippCmpGreaterEq,
}

public enum IppNormType
{
    ippNormInf = 1,
    ippNormL1 = 2,
    ippNormL2 = 4,
}

public enum IppRoundMode
{
    ippRndZero,
    ippRndNear,
    ippRndFinancial,
    ippRndHintAccurate = 16
}

/// <summary>
/// Values count up from 0 in the order written, so inserting or reordering entries shifts every
/// later numeric value.
/// </summary>
public enum IppFormat : uint
{
    IppFormat_Invalid = 0,
    ippFormat_8u_C1,
    ippFormat_16u_C1, ippFormat_16s_C1,
    ippFormat_32s_C1, ippFormat_32f_C1,
    ippFormat_32sc_C1, ippFormat_32fc_C1,
    ippFormat_8u_C2,
    ippFormat_16u_C2, ippFormat_16s_C2,
    ippFormat_32s_C2, ippFormat_32f_C2,
    ippFormat_32sc_C2, ippFormat_32fc_C2,
    ippFormat_8u_C3,
    ippFormat_16u_C3, ippFormat_16s_C3,
    ippFormat_32s_C3, ippFormat_32f_C3,
    ippFormat_32sc_C3, ippFormat_32fc_C3,
    ippFormat_8u_C4,
    ippFormat_16u_C4, ippFormat_16s_C4,
    ippFormat_32s_C4, ippFormat_32f_C4,
    ippFormat_32sc_C4, ippFormat_32fc_C4,
    ippFormat_8u_AC4,
    ippFormat_16u_AC4, ippFormat_16s_AC4,
    ippFormat_32s_AC4, ippFormat_32f_AC4,
    ippFormat_32sc_AC4, ippFormat_32fc_AC4,

    // Other spellings used by callers. Auto keeps the source format, as IppFormat_Invalid does.
    Auto = IppFormat_Invalid,
    Format8u = ippFormat_8u_C4,
    Format8u_C1 = ippFormat_8u_C1,
    Format8uGRAY = ippFormat_8u_C1,
    Gray8u = ippFormat_8u_C1,
    IPP_8U = ippFormat_8u_C1,
    IPP_8U_C1 = ippFormat_8u_C1,
    IPP_8u_C1 = ippFormat_8u_C1,
    RGB_8_3 = ippFormat_8u_C3,
    Rgb24 = ippFormat_8u_C3,
    IPP_8U_C4 = ippFormat_8u_C4,
    Rgba8u = ippFormat_8u_C4,
    C16U1 = ippFormat_16u_C1,
    Rgba16u = ippFormat_16u_C4,
    s16u_C4 = ippFormat_16u_C4,
    S32Gray = ippFormat_32s_C1,
    IPP_32S_C2 = ippFormat_32s_C2,
    P2L = ippFormat_32s_C2,
    Format32f = ippFormat_32f_C1,
    Format32fC1 = ippFormat_32f_C1,
    Format32f_C1 = ippFormat_32f_C1,
    Format32fGray = ippFormat_32f_C1,
    Float_32_1 = ippFormat_32f_C1,
    IPP_32F = ippFormat_32f_C1,
    IPP_32F_C1 = ippFormat_32f_C1,
    W32f_444 = ippFormat_32f_C1,
    ipp32fC3 = ippFormat_32f_C3,
    Format32fC4 = ippFormat_32f_C4,
    Float_32_4 = ippFormat_32f_C4,
    Rgb32fAC1O4 = ippFormat_32f_AC4,
}

public enum IppiPyramidState
{
    IppiPyramidDownState_8u_C1R,
    IppiPyramidDownState_16u_C1R,
    IppiPyramidDownState_32f_C1R,
    IppiPyramidDownState_8u_C3R,
    IppiPyramidDownState_16u_C3R,
    IppiPyramidDownState_32f_C3R,
    IppiPyramidUpState_8u_C1R,
    IppiPyramidUpState_16u_C1R,
    IppiPyramidUpState_32f_C1R,
    IppiPyramidUpState_8u_C3R,
    IppiPyramidUpState_16u_C3R,
    IppiPyramidUpState_32f_C3R,
}

/// <summary>
/// A ulong bit mask. Test features with HasFlag or '&amp;', because several bits are normally set
/// together.
/// </summary>
[Flags]
public enum IppCPUID : ulong
{
    ippCPUID_MMX = 1,
    ippCPUID_SSE = 2,
    ippCPUID_SSE2 = 4,
    ippCPUID_SSE3 = 8,
    ippCPUID_SSSE3 = 16,
    ippCPUID_MOVBE = 32,
    ippCPUID_SSE41 = 64,
    ippCPUID_SSE42 = 128,
    ippCPUID_AVX = 256,
    ippAVX_ENABLEDBYOS = 512,
    ippCPUID_AES = 1024,
    ippCPUID_CLMUL = 2048,
    ippCPUID_ABR = 4096,
    ippCPUID_RDRAND = 8192,
    ippCPUID_F16C = 16384,
    ippCPUID_AVX2 = 32768,
    ippCPUID_ADCOX = 65536,
    ippCPUID_RDSEED = 131072,
    ippCPUID_PREFETCHW = 262144,
    ippCPUID_SHA = 524288,
    ippCPUID_AVX512F = 1048576,
    ippCPUID_AVX512CD = 2097152,
    ippCPUID_AVX512ER = 4194304,
    ippCPUID_AVX512PF = 8388608,
    ippCPUID_AVX512BW = 16777216,
    ippCPUID_AVX512DQ = 33554432,
    ippCPUID_AVX512VL = 67108864,
    ippCPUID_AVX512VBMI = 134217728,
    /// <summary>
    /// 2147483648 is bit 31. It only fits because the underlying type is ulong.
    /// </summary>
    ippCPUID_KNC = 2147483648,
}

public enum IppiAxis
{
    ippAxsHorizontal,
    ippAxsVertical,
    ippAxsBoth,
    ippAxs45,
    ippAxs135
}

public enum IppiWarpDirection
{
    ippWarpForward = 0,
    ippWarpBackward
}

public enum IppiBayerGrid
{
    ippiBayerBGGR = 0,
    ippiBayerRGGB = 1,
    ippiBayerGBRG = 2,
    ippiBayerGRBG = 3
}

/// <summary>
/// Each value is the width digit followed by the height digit, for example 13 is 1x3 and 51 is 5x1.
/// These are not sequential, so do not iterate over the range.
/// </summary>
public enum IppiMaskSize
{
    ippMskSize1x3 = 13,
    ippMskSize1x5 = 15,
    ippMskSize3x1 = 31,
    ippMskSize3x3 = 33,
    ippMskSize5x1 = 51,
    ippMskSize5x5 = 55
}

[Flags]
public enum IppiSegmentFlags
{
    IPP_SEGMENT_QUEUE = 1,
    IPP_SEGMENT_DISTANCE = 2,
    /// <summary>
    /// The border bits start at 0x40 and leave 0x04 through 0x20 unused by this type.
    /// </summary>
    IPP_SEGMENT_BORDER_4 = 0x40,
    IPP_SEGMENT_BORDER_8 = 0x80,
}

public enum IppiInpaintFlag
{
    IPP_INPAINT_TELEA = 0,
    IPP_INPAINT_NS = 1
}

public enum DistanceTransformMasks
{
    DIST_MASK_3 = 3,
    DIST_MASK_5 = 5,
    // Other spelling used by callers.
    Mask_5x5 = DIST_MASK_5,
    /// <summary>
    /// PRECISE is 0, so a default value of this type selects the precise mask.
    /// </summary>
    DIST_MASK_PRECISE = 0
}

public enum IppiNorm
{
    ippiNormInf = 0,
    ippiNormL1,
    ippiNormL2,
    ippiNormFM
}

[Flags]
public enum FileMapAccess : uint
{
    FileMapCopy = 1,
    FileMapWrite = 2,
    FileMapRead = 4,
    /// <summary>
    /// 31 sets bits 1, 2, 4, 8 and 16. It therefore includes Copy, Write and Read but not Execute
    /// (32).
    /// </summary>
    FileMapAllAccess = 31,
    FileMapExecute = 32
}

[Flags]
public enum FileMapProtection : uint
{
    PageReadOnly = 2,
    PageReadWrite = 4,
    PageWriteCopy = 8,
    PageExecuteRead = 32,
    PageExecuteReadWrite = 64,
    PageExecuteWriteCopy = 128,
    SectionCommit = 134217728,
    SectionImage = 16777216,
    /// <summary>
    /// 285212672 is SectionImage (16777216) plus the 268435456 bit that SectionNoCache also uses,
    /// so testing for one of these with '&amp;' also matches the other.
    /// </summary>
    SectionImageNoExecute = 285212672,
    SectionLargePages = 2147483648,
    SectionNoCache = 268435456,
    SectionReserve = 67108864,
    SectionWriteCombine = 1073741824,
}

/// <summary>
/// Type of pixel buffer locking for write operation.
/// </summary>
public enum LockFlags
{
    /// <summary>
    /// Open pixel buffer for reading.
    /// </summary>
    Read = 1,
    /// <summary>
    /// Open pixel buffer for writing.
    /// </summary>
    Write = 2,
    /// <summary>
    /// Open pixel buffer for both reading and writing.
    /// </summary>
    ReadWrite = Read | Write
}

public enum DesaturateStyle
{
    /// <summary>
    /// The default Desaturate style
    /// </summary>
    None,
    /// <summary>
    /// Linear style desaturation
    /// </summary>
    Linear,
    /// <summary>
    /// Radial style desaturation
    /// </summary>
    Radial,
    /// <summary>
    /// Brush style desaturation
    /// </summary>
    Brush,
    /// <summary>
    /// Geometry style desaturation
    /// </summary>
    Geometry
}

public enum GraduatedFilterType
{
    Classic,
    Reversed,
    Dual,

    // The name the tilt-shift uses for Dual: full weight in a band around the middle line.
    Linear = Dual,
}

public enum LineSegmentDetectorModes
{
    /// <summary>
    /// No refinement applied.
    /// </summary>
    LSD_REFINE_NONE = 0,
    /// <summary>
    /// Standard refinement is applied.
    /// </summary>
    LSD_REFINE_STD = 1,
    /// <summary>
    /// Advanced refinement. Number of false alarms is calculated,
    /// lines are refined through increase of precision, decrement in size, etc.
    /// </summary>
    LSD_REFINE_ADV = 2
}

public enum IppChannelOrder
{
    Default = 0,
    RGB,
    BGR,

    // Other spellings used by callers. Interleaved, IppC and ippChannelOrderUnknown keep the
    // source order, as Default does.
    Rgb = RGB,
    ippChannelOrderRGB = RGB,
    Bgr = BGR,
    Interleaved = Default,
    IppC = Default,
    ippChannelOrderUnknown = Default,
};

public enum GrabCutProgressOperation
{
    PrepareMask,
    GrabCut,
    RefineEdges
};

public enum FloodFillFlags
{
    /// <summary>
    /// If set, the difference between the current pixel and seed pixel is considered, 
    /// otherwise difference between neighbor pixels is considered 
    /// (the range is floating around the current pixel).
    /// </summary>
    FLOODFILL_FIXED_RANGE = 1 << 16, // 0x10000

    /// <summary>
    /// If set, the function does not change image ( newVal is ignored), and only fills the mask 
    /// with the value specified in bits 8-16 of flags as described above. This option only make sense
    /// in function variants that have the mask parameter.
    /// </summary>
    FLOODFILL_MASK_ONLY = 1 << 17, // 0x20000
}

[Flags]
public enum ForegroundEstimationFlags
{
    None = 0,
    /// <summary>
    /// The foreground region is estimated using the multivariate Gaussian mixture
    /// </summary>
    KeepRGB = 1,
    /// <summary>
    /// Blend into backgroundcolor
    /// </summary>
    ClearRGB = 2,
    /// <summary>
    /// 3 equals KeepRGB | ClearRGB, so HasFlag(KeepRGB) and HasFlag(ClearRGB) both return true for
    /// this value.
    /// </summary>
    KeepRGBInRect = 3,
    Crop = 4,
    Composite = 8
}

public enum LensDistortionInterpolationType
{
    Nearest,
    Linear,
    Cubic,
    Lanczos,
    CatmullRom
}
