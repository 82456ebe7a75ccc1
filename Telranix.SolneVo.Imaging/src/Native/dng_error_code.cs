namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Result codes of the Adobe DNG SDK (dng_errors.h).
/// </summary>
public enum dng_error_code
{
    dng_error_none = 0,
    /// <summary>
    /// Entries after dng_error_unknown take consecutive values from 100001 on, so inserting or
    /// reordering an entry shifts every later code.
    /// </summary>
    dng_error_unknown = 100000,
    dng_error_not_yet_implemented,
    dng_error_silent,
    dng_error_user_canceled,
    dng_error_host_insufficient,
    dng_error_memory,
    dng_error_bad_format,
    dng_error_matrix_math,
    dng_error_open_file,
    dng_error_read_file,
    dng_error_write_file,
    dng_error_end_of_file,
    dng_error_file_is_damaged,
    dng_error_image_too_big_dng,
    dng_error_image_too_big_tiff,
    dng_error_unsupported_dng,
}
