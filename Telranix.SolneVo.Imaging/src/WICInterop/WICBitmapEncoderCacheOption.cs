/*
 * Implicit values 0, 1 and 2; reordering the members would change the numbers passed to native
 * code.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICBitmapEncoderCacheOption : uint
    {
        WICBitmapEncoderCacheInMemory,
        WICBitmapEncoderCacheTempFile,
        WICBitmapEncoderNoCache
    }
}
