/*
 * Gives the native status codes a type: RawProcessor casts the integer returned by each call to
 * this enum, and LibRawException carries one as its error code.
 */
namespace SolneVo.Imaging
{
    /// <summary>
    /// LibRaw return codes (enum LibRaw_errors).
    /// </summary>
    public enum LibRawErrors
    {
        /// <summary>
        /// Only zero means success, and every failure is negative.
        /// </summary>
        LIBRAW_SUCCESS = 0,
        LIBRAW_UNSPECIFIED_ERROR = -1,
        LIBRAW_FILE_UNSUPPORTED = -2,
        LIBRAW_REQUEST_FOR_NONEXISTENT_IMAGE = -3,
        LIBRAW_OUT_OF_ORDER_CALL = -4,
        LIBRAW_NO_THUMBNAIL = -5,
        LIBRAW_UNSUPPORTED_THUMBNAIL = -6,
        LIBRAW_INPUT_CLOSED = -7,
        LIBRAW_NOT_IMPLEMENTED = -8,
        LIBRAW_REQUEST_FOR_NONEXISTENT_THUMBNAIL = -9,
        /// <summary>
        /// Resource and data failures sit in a range well below the small call codes;
        /// RawProcessor's constructor reports a failed init with this value.
        /// </summary>
        LIBRAW_UNSUFFICIENT_MEMORY = -100007,
        LIBRAW_DATA_ERROR = -100008,
        LIBRAW_IO_ERROR = -100009,
        LIBRAW_CANCELLED_BY_CALLBACK = -100010,
        LIBRAW_BAD_CROP = -100011,
        LIBRAW_TOO_BIG = -100012,
        LIBRAW_MEMPOOL_OVERFLOW = -100013
    }
}
