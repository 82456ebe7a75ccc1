/*
 * Gives the native image library's element types, each member pinned to an explicit numeric code.
 */
namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Intel IPP data types (ipptypes.h).
/// </summary>
public enum IppDataType
{
    /// <summary>
    /// The only negative member, apart from the consecutive 0 to 20 codes the others fill.
    /// </summary>
    ippUndef = -1,
    ipp1u = 0,
    ipp8u = 1,
    ipp8uc = 2,
    ipp8s = 3,
    ipp8sc = 4,
    ipp16u = 5,
    ipp16uc = 6,
    ipp16s = 7,
    ipp16sc = 8,
    ipp32u = 9,
    ipp32uc = 10,
    ipp32s = 11,
    ipp32sc = 12,
    ipp32f = 13,
    ipp32fc = 14,
    ipp64u = 15,
    ipp64uc = 16,
    ipp64s = 17,
    ipp64sc = 18,
    ipp64f = 19,
    ipp64fc = 20,
}
