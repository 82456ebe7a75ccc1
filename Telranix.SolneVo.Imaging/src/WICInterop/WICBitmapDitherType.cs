/*
 * Dither algorithms passed as unsigned 32-bit numbers; all values after the first two are
 * implicit.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICBitmapDitherType : uint
    {
        WICBitmapDitherTypeNone = 0x00000000,
        /// <summary>
        /// Solid shares 0 with None, so Ordered4x4 continues at 1 and ErrorDiffusion ends at 8.
        /// </summary>
        WICBitmapDitherTypeSolid = 0x00000000,

        WICBitmapDitherTypeOrdered4x4,
        WICBitmapDitherTypeOrdered8x8,
        WICBitmapDitherTypeOrdered16x16,

        WICBitmapDitherTypeSpiral4x4,
        WICBitmapDitherTypeSpiral8x8,

        WICBitmapDitherTypeDualSpiral4x4,
        WICBitmapDitherTypeDualSpiral8x8,

        WICBitmapDitherTypeErrorDiffusion
    }
}
