/*
 * Interpolation modes take implicit values 0 to 3 in declaration order, so that order must be kept
 * to match the native numbering.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telranix.SolneVo.Imaging.WICInterop
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum WICBitmapInterpolationMode : uint
    {
        WICBitmapInterpolationModeNearestNeighbor,
        WICBitmapInterpolationModeLinear,
        WICBitmapInterpolationModeCubic,
        WICBitmapInterpolationModeFant
    }
}
