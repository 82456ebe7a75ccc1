using System;
using System.Linq;

namespace SolneVo.OneFix.Models
{
    /// <summary>
    /// Progress notification function stages. Derived from libraw_progress definition.
    /// 12.04.2016 Added PROGRESS_READ, PROGRESS_PREPROCESS and PROGRESS_INIT_PYRAMID to add generic progress monitoring for
    /// image processing such as file reading, preprocessing and updating image processing pyramid levels.
    /// !!! New values must always be added to the end of the list !!!
    /// </summary>
    public enum ImageProcessorProgressStatus : ulong
    {
        /// <summary>
        /// START is 0, and every other LibRaw stage is a single bit, so stages can be ORed as
        /// flags.
        /// </summary>
        LIBRAW_PROGRESS_START = 0UL,
        LIBRAW_PROGRESS_OPEN = 1UL,
        LIBRAW_PROGRESS_IDENTIFY = 2UL,
        LIBRAW_PROGRESS_SIZE_ADJUST = 4UL,
        LIBRAW_PROGRESS_LOAD_RAW = 8UL,
        LIBRAW_PROGRESS_RAW2_IMAGE = 16UL,
        LIBRAW_PROGRESS_REMOVE_ZEROES = 32UL,
        LIBRAW_PROGRESS_BAD_PIXELS = 64UL,
        LIBRAW_PROGRESS_DARK_FRAME = 128UL,
        LIBRAW_PROGRESS_FOVEON_INTERPOLATE = 256UL,
        LIBRAW_PROGRESS_SCALE_COLORS = 512UL,
        LIBRAW_PROGRESS_PRE_INTERPOLATE = 1024UL,
        LIBRAW_PROGRESS_INTERPOLATE = 2048UL,
        LIBRAW_PROGRESS_MIX_GREEN = 4096UL,
        LIBRAW_PROGRESS_MEDIAN_FILTER = 8192UL,
        LIBRAW_PROGRESS_HIGHLIGHTS = 16384UL,
        LIBRAW_PROGRESS_FUJI_ROTATE = 32768UL,
        LIBRAW_PROGRESS_FLIP = 65536UL,
        LIBRAW_PROGRESS_APPLY_PROFILE = 131072UL,
        LIBRAW_PROGRESS_CONVERT_RGB = 262144UL,
        LIBRAW_PROGRESS_STRETCH = 524288UL,
        LIBRAW_PROGRESS_STAGE20 = 1048576UL,
        LIBRAW_PROGRESS_STAGE21 = 2097152UL,
        LIBRAW_PROGRESS_STAGE22 = 4194304UL,
        LIBRAW_PROGRESS_STAGE23 = 8388608UL,
        LIBRAW_PROGRESS_STAGE24 = 16777216UL,
        LIBRAW_PROGRESS_STAGE25 = 33554432UL,
        LIBRAW_PROGRESS_STAGE26 = 67108864UL,
        LIBRAW_PROGRESS_STAGE27 = 134217728UL,
        LIBRAW_PROGRESS_THUMB_LOAD = 268435456UL,
        /// <summary>
        /// The LibRaw range ends at bit 31 (TRESERVED3 = 2^31). The ulong base is needed for the
        /// values that follow.
        /// </summary>
        LIBRAW_PROGRESS_TRESERVED1 = 536870912UL,
        LIBRAW_PROGRESS_TRESERVED2 = 1073741824UL,
        LIBRAW_PROGRESS_TRESERVED3 = 2147483648UL,
        /// <summary>
        /// Custom stages start at bit 40 (2^40 = 1099511627776), leaving a gap above the LibRaw
        /// bits. PREPROCESS is 2^41 and INIT_PYRAMID is 2^42.
        /// </summary>
        PROGRESS_READ = 1099511627776UL,
        PROGRESS_PREPROCESS = 2199023255552UL,
        PROGRESS_INIT_PYRAMID = 4398046511104UL,
    }
}
