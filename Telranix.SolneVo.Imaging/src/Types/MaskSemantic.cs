/*
 * Flags for the adjustments a mask drives, one bit each from bit 0 to bit 19, so several
 * adjustments combine with bitwise OR in one value.
 */
using System;

namespace Telranix.SolneVo.Imaging
{
    /// <summary>
    /// The adjustments a local mask applies to; one flag per adjustment parameter.
    /// </summary>
    [Flags]
    public enum MaskSemantic
    {
        None = 0,
        Exposure = 1 << 0,
        Brightness = 1 << 1,
        Contrast = 1 << 2,
        Blur = 1 << 3,
        Temperature = 1 << 4,
        Tint = 1 << 5,
        Shadows = 1 << 6,
        Highlights = 1 << 7,
        Blacks = 1 << 8,
        Whites = 1 << 9,
        Saturation = 1 << 10,
        Vibrance = 1 << 11,
        Clarity = 1 << 12,
        Sharpness = 1 << 13,
        Dehaze = 1 << 14,
        Texture = 1 << 15,
        MidtoneContrast = 1 << 16,
        RedEyeCorrection = 1 << 17,
        Denoise = 1 << 18,
        SmoothColor = 1 << 19,
        /// <summary>
        /// Aliases share a bit, so Sharpen | Sharpness is a single flag and HasFlag treats the two
        /// names alike.
        /// </summary>
        Sharpen = Sharpness,
        GausianBlur = Blur
    }
}
