/*
 * Exposure programs numbered 0 to 8 as an unsigned 32-bit value; Unknown is 0 and is also the
 * default.
 */
using System;

namespace System.Windows.Media.Imaging
{
    public enum PhotoExposureProgram : uint
    {
        Unknown = 0,
        Manual = 1,
        Normal = 2,
        Aperture = 3,
        Shutter = 4,
        Creative = 5,
        Action = 6,
        Portrait = 7,
        Landscape = 8
    };
}
