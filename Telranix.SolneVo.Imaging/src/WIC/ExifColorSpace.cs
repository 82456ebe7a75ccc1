/*
 * Two colour spaces valued 1 and 2; no member is 0, so a default value names neither.
 */
using System.Diagnostics.CodeAnalysis;

namespace WIC
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public enum ExifColorSpace : int
    {
        SRGB = 1,
        AdobeSRGB = 2
    }
}
