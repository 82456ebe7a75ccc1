/*
 * Subsampling choices 0 to 3; Default is 0, while 420, 422 and 444 take 1, 2 and 3.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICJpegYCrCbSubsamplingOption : uint
    {
        WICJpegYCrCbSubsamplingDefault = 0,
        WICJpegYCrCbSubsampling420 = 1,
        WICJpegYCrCbSubsampling422 = 2,
        WICJpegYCrCbSubsampling444 = 3
    }
}
