/*
 * Lazily caches the system page size and allocation granularity, using -1 to mean not yet read.
 * The first read of either property calls GetSystemInfo and stores both values. Concurrent first
 * reads may each make the call, but they store identical values.
 */
using Telranix.SolneVo.Imaging.SafeHandles;

namespace Telranix.SolneVo.Imaging.Memory;

public class SystemUtil
{
    private static volatile int         _sPageSize = -1;
    private static volatile int         _sAllocationGranularity = -1;

    public static int SystemPageSize                { get => _sPageSize == -1 ? InitializeSystemInfo().dwPageSize                :  _sPageSize; }
    public static int SystemAllocationGranularity   { get => _sAllocationGranularity == -1 ? InitializeSystemInfo().dwAllocationGranularity :  _sAllocationGranularity; }

    private static SafeNativeMethods.SYSTEM_INFO InitializeSystemInfo()
    {
        SafeNativeMethods.GetSystemInfo(out SafeNativeMethods.SYSTEM_INFO info);

        _sPageSize               = info.dwPageSize;
        _sAllocationGranularity  = info.dwAllocationGranularity;

        return info;
    }
}
