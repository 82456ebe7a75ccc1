namespace Telranix.SolneVo.Imaging;

/// <summary>
/// Intel IPP status codes (ipptypes.h): zero is success, negative values are errors, positive
/// values are warnings. NoErr and CpuNotSupportedWarn are the short names some callers use.
/// </summary>
public enum IppStatus
{
    ippStsCpuNotSupportedErr = -9999,
    ippStsNotSupportedModeErr = -14,
    ippStsDivByZeroErr = -10,
    ippStsMemAllocErr = -9,
    ippStsNullPtrErr = -8,
    ippStsRangeErr = -7,
    ippStsSizeErr = -6,
    ippStsBadArgErr = -5,
    ippStsNoMemErr = -4,
    ippStsErr = -2,
    ippStsNoErr = 0,
    ippStsNoOperation = 1,
    ippStsMisalignedBuf = 2,
    ippStsSqrtNegArg = 3,
    ippStsInvZero = 4,
    ippStsEvenMedianMaskSize = 5,
    ippStsDivByZero = 6,
    ippStsLnZeroArg = 7,
    ippStsLnNegArg = 8,
    ippStsNanArg = 9,
    ippStsOverflow = 12,
    ippStsUnderflow = 17,
    ippStsSingularity = 18,
    ippStsDomain = 19,
    ippStsNonIntelCpu = 20,
    ippStsCpuMismatch = 21,
    ippStsNotSupportedCpu = 36,
    ippStsUnknownCacheSize = 37,

    NoErr = ippStsNoErr,
    CpuNotSupportedWarn = ippStsNotSupportedCpu,
}
